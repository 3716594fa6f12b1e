/*
 * Turns per-frame Unity mouse and keyboard polling into C# events that other components subscribe
 * to. Update first checks the enable flag, then runs the scene-mode or build-mode mouse checks
 * chosen by the value last passed to SetInputMode, and finally polls the keyboard. After each
 * mode's mouse checks, Update also calls into MainController.Instance.buildMoveScene. The mouse
 * checks keep small pieces of state across frames (which buttons were seen going down, the last
 * cursor position) so that drag events fire only after a press this component itself observed.
 * Subscribers attach and detach through the Add and Remove methods or directly through the public
 * events.
 */
using UnityEngine;

public class PlayerInputHandler : MonoBehaviour
{
    /// <summary>
    /// Every Vector3 event carries Input.mousePosition, which is in screen pixels, except
    /// OnRightMouseSceneDrag, which carries the cursor movement since the previous frame.
    /// </summary>
    public event System.Action<Vector3> OnBuildMouseEnter;
    public event System.Action<Vector3> OnMouseSceneMove;
    public event System.Action<Vector3> OnLeftMouseSceneDown;
    public event System.Action<Vector3> OnLeftMouseBuildDrag;
    public event System.Action<Vector3> OnLeftMouseBuildClick;
    public event System.Action<Vector3> OnRightMouseSceneDrag;
    public event System.Action<Vector3> OnRightMouseBuildDown;
    public event System.Action<Vector3> OnRightMouseSceneDown;
    public event System.Action<Vector3> OnLeftMouseSceneUp;
    public event System.Action<Vector3> OnLeftMouseBuildUp;
    public event System.Action<Vector3> OnRightMouseSceneUp;
    public event System.Action<Vector3> OnMouseEnter;
    /// <summary>
    /// Each key event passes its own KeyCode to the handler, so one handler can be shared between
    /// several keys and still tell them apart.
    /// </summary>
    public event System.Action<KeyCode> OnKeyEscPress, OnKeyWPress, OnKeyGPress, OnKeyEPress,
            OnKeyF1Press, OnKeyF2Press, OnKeyF3Press, OnKeyF5Press, OnKeyF6Press, OnKeyDPress, OnKeyF12Press;

    /// <summary>
    /// Used only while the right button is held in scene mode to turn absolute cursor positions
    /// into a per-frame delta.
    /// </summary>
    private Vector3 m_LastMousePosition;
    private Vector3 m_CurrentMousePosition;
    private Vector3 m_MouseOffset;
    private bool m_IsRightMouseDown = false;
    /// <summary>
    /// Set only when CheckInBuildMode sees the left press, so a press that began in scene mode
    /// never produces build drag events.
    /// </summary>
    private bool m_IsLeftMouseDown = false;
    /// <summary>
    /// Starts true, so input is processed from the first frame until DisableInput is called.
    /// </summary>
    private bool m_IsCanOperation = true;
    /// <summary>
    /// Until SetInputMode is called this holds the enum's default value, and Update picks its mouse
    /// branch from it.
    /// </summary>
    private GameplayMode m_EngineStatus;
    /// <summary>
    /// Runs once per frame in build mode: OnBuildMouseEnter fires every frame regardless of
    /// buttons, and the other events follow the press, hold and release state of the left and right
    /// buttons.
    /// </summary>
    private void CheckInBuildMode()
    {
        OnBuildMouseEnter?.Invoke(Input.mousePosition);
        // OnMouseSceneMove fires only on frames where none of the left, right or middle buttons is
        // pressed or held, so hover handling stops while any button is in use.
        if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonDown(1) && !Input.GetMouseButtonDown(2) && !Input.GetMouseButton(0) && !Input.GetMouseButton(1) && !Input.GetMouseButton(2))
        {
            OnMouseSceneMove?.Invoke(Input.mousePosition);
        }
        if (Input.GetMouseButtonDown(0))
        {
            m_IsLeftMouseDown = true;
            // On the press frame GetMouseButton(0) is also true, so the drag event below fires in
            // that same frame right after the click event.
            OnLeftMouseBuildClick?.Invoke(Input.mousePosition);
        }
        if (Input.GetMouseButton(0) && m_IsLeftMouseDown)
        {
            OnLeftMouseBuildDrag?.Invoke(Input.mousePosition);
        }
        if (Input.GetMouseButtonUp(0))
        {
            m_IsLeftMouseDown = false;
            OnLeftMouseBuildUp?.Invoke(Input.mousePosition);
        }
        if (Input.GetMouseButtonDown(1))
        {
            OnRightMouseBuildDown?.Invoke(Input.mousePosition);
        }
    }
    /// <summary>
    /// Runs once per frame in scene mode; OnMouseEnter fires every frame, and right-button handling
    /// builds a drag delta from frame to frame.
    /// </summary>
    private void CheckInSceneMode()
    {
        OnMouseEnter?.Invoke(Input.mousePosition);
        if (Input.GetMouseButtonDown(0))
        {
            OnLeftMouseSceneDown?.Invoke(Input.mousePosition);
        }
        if (Input.GetMouseButtonUp(0))
        {
            OnLeftMouseSceneUp?.Invoke(Input.mousePosition);
        }
        if (Input.GetMouseButtonDown(1))
        {
            OnRightMouseSceneDown?.Invoke(Input.mousePosition);
            m_IsRightMouseDown = true;
            // Both positions are reset to the press point, so the drag check below, which also
            // runs on this frame, reports a zero offset instead of a jump from a stale position.
            m_LastMousePosition = Input.mousePosition;
            m_CurrentMousePosition = m_LastMousePosition;
        }
        if (m_IsRightMouseDown && Input.GetMouseButton(1))
        {
            m_CurrentMousePosition = Input.mousePosition;
            // For example, a cursor at (100, 50, 0) last frame and (104, 47, 0) now gives an
            // offset of (4, -3, 0); storing the current position afterwards makes the next frame
            // measure from here.
            m_MouseOffset = m_CurrentMousePosition - m_LastMousePosition;
            OnRightMouseSceneDrag?.Invoke(m_MouseOffset);
            m_LastMousePosition = m_CurrentMousePosition;
        }
        if (Input.GetMouseButtonUp(1))
        {
            m_IsRightMouseDown = false;
            OnRightMouseSceneUp?.Invoke(Input.mousePosition);
        }
    }
    /// <summary>
    /// GetKeyDown is true only on the frame a key goes down, so each event fires once per press;
    /// keys pressed in the same frame fire in the order written here.
    /// </summary>
    private void CheckKeyboard()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            OnKeyDPress?.Invoke(KeyCode.D);
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnKeyEscPress?.Invoke(KeyCode.Escape);
        }
        if (Input.GetKeyDown(KeyCode.G))
        {
            OnKeyGPress?.Invoke(KeyCode.G);
        }
        if (Input.GetKeyDown(KeyCode.F12))
        {
            OnKeyF12Press?.Invoke(KeyCode.F12);
        }
        if (Input.GetKeyDown(KeyCode.F1))
        {
            OnKeyF1Press?.Invoke(KeyCode.F1);
        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
            OnKeyF2Press?.Invoke(KeyCode.F2);
        }
        if (Input.GetKeyDown(KeyCode.F3))
        {
            OnKeyF3Press?.Invoke(KeyCode.F3);
        }
        if (Input.GetKeyDown(KeyCode.F5))
        {
            OnKeyF5Press?.Invoke(KeyCode.F5);
        }
        if (Input.GetKeyDown(KeyCode.F6))
        {
            OnKeyF6Press?.Invoke(KeyCode.F6);
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            OnKeyWPress?.Invoke(KeyCode.W);
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            OnKeyEPress?.Invoke(KeyCode.E);
        }
    }
    // Update is called once per frame
    void Update()
    {
        // While disabled nothing is polled, including the buildMoveScene calls, and releases
        // during that time are missed, so the button flags keep their earlier values until a later
        // press or release is seen.
        if (!m_IsCanOperation)
        {
            return;
        }
        // The two mode checks are separate ifs, but m_EngineStatus can equal only one mode, so at
        // most one branch runs; any other value leaves only keyboard polling.
        if (m_EngineStatus == GameplayMode.SceneMode)
        {
            CheckInSceneMode();
            // Called after this component's own scene-mode events, so handlers of this frame's
            // mouse events have already run.
            MainController.Instance.buildMoveScene.CheckInBuildMoveScene();
        }
        if (m_EngineStatus == GameplayMode.BuildMode)
        {
            CheckInBuildMode();
            MainController.Instance.buildMoveScene.CheckInBuildMoveBuild();
        }
        // Keyboard events are polled in both modes, after the mouse checks.
        CheckKeyboard();
    }

    public void EnableInput()
    {
        m_IsCanOperation = true;
    }

    /// <summary>
    /// Takes effect from the next Update; events already raised this frame are unaffected.
    /// </summary>
    public void DisableInput()
    {
        m_IsCanOperation = false;
    }

    /// <summary>
    /// The new mode is used from the next Update; the stored button flags are not reset when the
    /// mode changes.
    /// </summary>
    public void SetInputMode(GameplayMode status)
    {
        m_EngineStatus = status;
    }
    #region EventAPI
    /// <summary>
    /// Each Add method appends the handler to the matching event; adding the same handler twice
    /// makes it run twice per event.
    /// </summary>
    public void AddOnKeyEscPress(System.Action<KeyCode> action)
    {
        OnKeyEscPress += action;
    }

    public void AddOnKeyDPress(System.Action<KeyCode> action)
    {
        OnKeyDPress += action;
    }

    public void AddOnKeyF1Press(System.Action<KeyCode> action)
    {
        OnKeyF1Press += action;
    }

    public void AddOnKeyF2Press(System.Action<KeyCode> action)
    {
        OnKeyF2Press += action;
    }

    public void AddOnKeyEPress(System.Action<KeyCode> action)
    {
        OnKeyEPress += action;
    }

    public void AddOnKeyF5Press(System.Action<KeyCode> action)
    {
        OnKeyF5Press += action;
    }

    public void AddOnKeyF6Press(System.Action<KeyCode> action)
    {
        OnKeyF6Press += action;
    }

    public void AddOnKeyWPress(System.Action<KeyCode> action)
    {
        OnKeyWPress += action;
    }

    public void AddOnKeyGPress(System.Action<KeyCode> action)
    {
        OnKeyGPress += action;
    }

    public void AddOnKeyF12Press(System.Action<KeyCode> action)
    {
        OnKeyF12Press += action;
    }

    public void AddOnLeftMouseSceneDown(System.Action<Vector3> action)
    {
        OnLeftMouseSceneDown += action;
    }

    public void AddOnRightMouseSceneDrag(System.Action<Vector3> action)
    {
        OnRightMouseSceneDrag += action;
    }

    public void AddOnRightMouseSceneDown(System.Action<Vector3> action)
    {
        OnRightMouseSceneDown += action;
    }

    public void AddOnRightMouseSceneUp(System.Action<Vector3> action)
    {
        OnRightMouseSceneUp += action;
    }

    public void AddOnLeftMouseSceneUp(System.Action<Vector3> action)
    {
        OnLeftMouseSceneUp += action;
    }

    public void AddOnMouseEnter(System.Action<Vector3> action)
    {
        OnMouseEnter += action;
    }

    public void AddOnLeftMouseBuildClick(System.Action<Vector3> action)
    {
        OnLeftMouseBuildClick += action;
    }

    public void AddOnLeftMouseBuildDrag(System.Action<Vector3> action)
    {
        OnLeftMouseBuildDrag += action;
    }

    public void AddOnRightMouseBuildDown(System.Action<Vector3> action)
    {
        OnRightMouseBuildDown += action;
    }

    public void AddOnLeftMouseBuildUp(System.Action<Vector3> action)
    {
        OnLeftMouseBuildUp += action;
    }

    public void AddOnBuildMouseEnter(System.Action<Vector3> action)
    {
        OnBuildMouseEnter += action;
    }

    /// <summary>
    /// Removal must pass the same delegate that was added; a new lambda with the same body does not
    /// match and leaves the event unchanged.
    /// </summary>
    public void RemoveOnKeyEscPress(System.Action<KeyCode> action)
    {
        OnKeyEscPress -= action;
    }

    public void RemoveOnKeyDPress(System.Action<KeyCode> action)
    {
        OnKeyDPress -= action;
    }

    public void RemoveOnKeyF1Press(System.Action<KeyCode> action)
    {
        OnKeyF1Press -= action;
    }

    public void RemoveOnKeyF2Press(System.Action<KeyCode> action)
    {
        OnKeyF2Press -= action;
    }

    public void RemoveOnKeyF3Press(System.Action<KeyCode> action)
    {
        OnKeyF3Press -= action;
    }

    public void RemoveOnKeyEPress(System.Action<KeyCode> action)
    {
        OnKeyEPress -= action;
    }

    public void RemoveOnKeyF5Press(System.Action<KeyCode> action)
    {
        OnKeyF5Press -= action;
    }

    public void RemoveOnKeyF6Press(System.Action<KeyCode> action)
    {
        OnKeyF6Press -= action;
    }

    public void RemoveOnKeyWPress(System.Action<KeyCode> action)
    {
        OnKeyWPress -= action;
    }

    public void RemoveOnKeyF12Press(System.Action<KeyCode> action)
    {
        OnKeyF12Press -= action;
    }

    public void RemoveOnMouseSceneMove(System.Action<Vector3> action)
    {
        OnMouseSceneMove -= action;
    }

    public void RemoveOnLeftMouseSceneDown(System.Action<Vector3> action)
    {
        OnLeftMouseSceneDown -= action;
    }

    public void RemoveOnRightMouseSceneDown(System.Action<Vector3> action)
    {
        OnRightMouseSceneDown -= action;
    }

    public void RemoveOnLeftMouseSceneUp(System.Action<Vector3> action)
    {
        OnLeftMouseSceneUp -= action;
    }

    public void RemoveOnLeftMouseBuildClick(System.Action<Vector3> action)
    {
        OnLeftMouseBuildClick -= action;
    }

    public void RemoveOnRightMouseBuildDown(System.Action<Vector3> action)
    {
        OnRightMouseBuildDown -= action;
    }

    public void RemoveOnLeftMouseBuildUp(System.Action<Vector3> action)
    {
        OnLeftMouseBuildUp -= action;
    }

    public void RemoveOnBuildMouseEnter(System.Action<Vector3> action)
    {
        OnBuildMouseEnter -= action;
    }
    #endregion
}
