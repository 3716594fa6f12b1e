/*
 * Keeps the right-drag state for scene mode; Init must run first, because the drag does nothing
 * while the camera is null.
 */
using UnityEngine;

/// <summary>
/// 场景模式下右键拖动移动场景（镜头），建造模式下让正在放置的建筑跟随鼠标。
/// Called each frame by PlayerInputHandler for the mode it is in.
/// </summary>
public class BuildMoveScene : MonoBehaviour
{
    private Camera sceneCamera;
    private Vector3 lastMousePosition;
    private bool isDragging;

    public void Init()
    {
        if (MainController.Instance.ObjectsCamera != null)
        {
            sceneCamera = MainController.Instance.ObjectsCamera.GetComponent<Camera>();
        }
    }

    /// <summary>
    /// 场景模式：右键拖动时横向移动镜头（不出 SceneCamera.moveArea）
    /// </summary>
    public void CheckInBuildMoveScene()
    {
        if (Input.GetMouseButtonDown(1))
        {
            isDragging = true;
            lastMousePosition = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(1))
        {
            isDragging = false;
        }
        if (!isDragging || sceneCamera == null)
        {
            return;
        }
        // Orthographic size is half the view height in world units. With size 5 on a 1000-pixel
        // screen, one pixel is 0.01 units, so a 100-pixel drag right gives dx 1 and the camera
        // moves 1 unit left.
        float unitsPerPixel = 2f * sceneCamera.orthographicSize / Screen.height;
        float dx = (Input.mousePosition.x - lastMousePosition.x) * unitsPerPixel;
        lastMousePosition = Input.mousePosition;
        Vector2 moveArea = MainController.Instance.sceneCamera.moveArea;
        Vector3 position = sceneCamera.transform.position;
        // Only x changes, clamped to the range from moveArea.x to moveArea.y.
        sceneCamera.transform.position = new Vector3(Mathf.Clamp(position.x - dx, moveArea.x, moveArea.y), position.y, position.z);
    }

    /// <summary>
    /// 建造模式：正在放置的建筑跟随鼠标
    /// </summary>
    public void CheckInBuildMoveBuild()
    {
        // Clearing the drag here stops a press made in build mode from carrying over into scene
        // mode.
        isDragging = false;
        if (BuildController.Instance != null)
        {
            BuildController.Instance.FollowMouse();
        }
    }
}
