using UnityEngine;

// The camera over the town (on MainController.sceneCameraGobj, the objects camera): keeps one world unit per pixel,
// and while it has a focus target pans along x toward it, within moveArea (x = leftmost, y = rightmost camera x).
public class SceneCamera : MonoBehaviour
{
    public GameObject target;
    public Vector2 moveArea;
    public float focusSpeed;

    public void FocusOn(GameObject focus, float speed)
    {
        target = focus;
        focusSpeed = speed;
    }

    public void ClearFocus()
    {
        target = null;
    }

    void LateUpdate()
    {
        if (target == null)
        {
            return;
        }
        float x = Mathf.Clamp(target.transform.position.x, moveArea.x, moveArea.y);
        float step = focusSpeed * Time.unscaledDeltaTime;
        transform.position = new Vector3(transform.position.x + Mathf.Clamp(x - transform.position.x, -step, step), transform.position.y, transform.position.z);
    }

    public void CameraOrthographicSizeAdapter()
    {
        Camera cam = GetComponent<Camera>();
        if (cam != null)
        {
            cam.orthographicSize = (cam.targetTexture != null ? cam.targetTexture.height : Screen.height) / 2f;
        }
    }
}
