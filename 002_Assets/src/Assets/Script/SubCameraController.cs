using UnityEngine;

public class SubCameraController : MonoBehaviour
{
    public GameObject mainCamera;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // With no main camera assigned, this object stays where it is.
        if (mainCamera == null)
            return;
        //メインカメラと同じ場所に移動させる
        transform.position = mainCamera.transform.position;
    }
}
