using UnityEngine;

public class BGMove : MonoBehaviour
{
    public GameObject ObjCamera;

    // Update is called once per frame
    void Update()
    {
        this.transform.position = new Vector3(ObjCamera.transform.position.x / 2, this.transform.position.y, this.transform.position.z);
    }

}
