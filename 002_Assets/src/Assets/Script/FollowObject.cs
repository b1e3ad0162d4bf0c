/*
 * Keeps this object at a fixed x/y offset from a target while keeping its own z. Until the target
 * exists, it searches for both objects by name every frame, reparents under the parent if one is
 * found, and moves itself to the last sibling. Following starts on the frame after the target is
 * found.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour{
    [SerializeField] private GameObject followObj;
    [SerializeField] private GameObject followParent;
    [SerializeField] public Vector3 relativePos;
    [SerializeField] public string followObjpath = string.Empty;
    [SerializeField] public string followParentpath = string.Empty;
       void Update(){
        if(followObj != null){
            transform.position = new Vector3(followObj.transform.position.x + relativePos.x,followObj.transform.position.y + relativePos.y,transform.position.z);
        }else{
            followObj = GameObject.Find(followObjpath);
            followParent = GameObject.Find(followParentpath);
            if(followParent != null) transform.SetParent(followParent.transform);
            transform.SetAsLastSibling();
        }
    }
}
