/*
 * Tracks the main camera in x and y each frame while keeping this object's own z depth.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour
{

    GameObject cam;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (cam == null)
        {
            cam = GameObject.FindGameObjectWithTag("MainCamera");
        }
        if (cam == null)
        {
            // With no tagged camera, this logs every frame and leaves the position unchanged.
            Debug.LogError("not found");
            return;
        }
        Vector3 pos_now = transform.position;
        pos_now = new Vector3(cam.transform.position.x, cam.transform.position.y, pos_now.z);
        transform.position = pos_now;
    }
}
