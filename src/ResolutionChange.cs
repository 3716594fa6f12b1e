/*
 * Renders the game scene at a reduced "pixel-perfect" resolution and shows it through a draggable
 * UI image, which can also be narrowed into a mini screen. The monitor resolution is read,
 * oriented to match the window, and divided by a scale picked from index (1, 1/2, 1/3 or 1/4).
 * ApplyResolutionToLayout pushes that result into both cameras, the canvas and a new render
 * texture. The plus/minus and mini-screen handlers change index or the mini width, reapply the
 * layout, then clamp the image and store its position through PnSetting. Update moves the image
 * with the mouse between the pointer-down and pointer-up handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.UI;
public class ResolutionChange : MonoBehaviour

{
    public GameObject UICamera;
    public GameObject ObjectsCamera;
    public GameObject Canvas;
    /// <summary>
    /// UI element that shows ObjectsCamera's render texture; it needs RectTransform and RawImage
    /// components.
    /// </summary>
    public GameObject rawImage;
    /// <summary>
    /// Resolution step, 0 to 3, passed to GetResolutionScale; higher steps give a smaller scale.
    /// </summary>
    public float index;
    /// <summary>
    /// Monitor resolution with width and height swapped if needed so the longer side follows the
    /// window's orientation.
    /// </summary>
    public Vector2 user_resolution;
    /// <summary>
    /// user_resolution multiplied by the current scale; this is the size the cameras, canvas and
    /// render texture use.
    /// </summary>
    public Vector2 fix_user_resolution;
   
    /// <summary>
    /// Drag handle that SetMiniScreenAnchorActive shows or hides.
    /// </summary>
    public GameObject MiniScreenMoveAnchor;
    float prev_x;
    float prev_y;
    /// <summary>
    /// True only between a left-button pointer-down and pointer-up on the anchor; Update reads it
    /// to decide whether to drag.
    /// </summary>
    bool isMoveAnchor;
    /// <summary>
    /// Reads the monitor's current mode, not the window size, so the result does not follow window
    /// resizing.
    /// </summary>
    Vector2 GetResolution()
    {
        return new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
    }
    // Start is called before the first frame update
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {
        // The drag runs only while the left button is held and the saved settings allow moving the
        // mini screen.
        if (isMoveAnchor && UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.isMiniScreenAnchor)
        {
            // Puts the image under the cursor, converted into the UI camera's space, raised by
            // half the canvas height so that y runs from the canvas bottom.
            rawImage.GetComponent<RectTransform>().anchoredPosition = CommonUtility.ConvertScreenToNearWorld(Input.mousePosition, UICamera.GetComponent<Camera>()) + new Vector3(0, Canvas.GetComponent<RectTransform>().sizeDelta.y / 2f);

            // Bottom-left corner of the image, worked out from the position before any clamp
            // below; all four checks test this same point.
            Vector3 CurPos = rawImage.GetComponent<RectTransform>().anchoredPosition - rawImage.GetComponent<RectTransform>().sizeDelta / 2f;
            // Keeps the image inside the right edge, with half the camera's reference width as the
            // margin; for a 960-wide canvas and refResolutionX 600 the x is capped at 480 - 300 =
            // 180.
            if (CurPos.x + ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionX / 2 > Canvas.GetComponent<RectTransform>().sizeDelta.x / 2f)
            {
                RectTransform anchor = rawImage.GetComponent<RectTransform>();
                Vector2 data = anchor.anchoredPosition;
                data.x = Canvas.GetComponent<RectTransform>().sizeDelta.x / 2f - ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionX / 2;
                anchor.anchoredPosition = data;
            }
            if (CurPos.x - ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionX / 2 < -Canvas.GetComponent<RectTransform>().sizeDelta.x / 2f)
            {
                RectTransform anchor = rawImage.GetComponent<RectTransform>();
                Vector2 data = anchor.anchoredPosition;
                data.x = -Canvas.GetComponent<RectTransform>().sizeDelta.x / 2f + ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionX / 2;
                anchor.anchoredPosition = data;
            }
            // The top limit allows only a fifth of the reference height above the canvas height,
            // so most of the image can sit above the visible area.
            if (CurPos.y + ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionY / 5 > Canvas.GetComponent<RectTransform>().sizeDelta.y)
            {
                RectTransform anchor = rawImage.GetComponent<RectTransform>();
                Vector2 data = anchor.anchoredPosition;
                data.y = Canvas.GetComponent<RectTransform>().sizeDelta.y - ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionY / 5;
                anchor.anchoredPosition = data;
            }
            // Stops the image going below the canvas bottom; y is set to 0.
            if (CurPos.y < 0)
            {
                RectTransform anchor = rawImage.GetComponent<RectTransform>();
                Vector2 data = anchor.anchoredPosition;
                data.y = 0;
                anchor.anchoredPosition = data;
            }

        }
    }
    /// <summary>
    /// Hooked to an event trigger; only a left-button press starts a drag, and other event types
    /// fail the cast and do nothing.
    /// </summary>
    public void OnMiniScreenAnchorPointerDown(BaseEventData eventData)
    {
        PointerEventData pointerEventData = eventData as PointerEventData;
        if (pointerEventData != null)
        {
            if (pointerEventData.button == PointerEventData.InputButton.Left)
            {
                isMoveAnchor = true;
            }
        }
    }
    /// <summary>
    /// Ends the drag and saves where the image was dropped.
    /// </summary>
    public void OnMiniScreenAnchorPointerUp(BaseEventData eventData)
    {
        PointerEventData pointerEventData = eventData as PointerEventData;
        if (pointerEventData != null)
        {
            if (pointerEventData.button == PointerEventData.InputButton.Left)
            {
                isMoveAnchor = false;
                // The drop point is always saved as the resolution anchor; it is saved as the
                // mini-screen anchor only while mini mode is on, so the two stay separate.
                UIController.instance.pnSetting.GetComponent<PnSetting>().ResolutionAnchor(rawImage.GetComponent<RectTransform>().anchoredPosition);
                if (UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.isMiniScreen)
                {
                     UIController.instance.pnSetting.GetComponent<PnSetting>().MiniScreenAnchor(rawImage.GetComponent<RectTransform>().anchoredPosition);
                }
            }
        }
    }
    /// <summary>
    /// Switches mini mode on or off; the flag has to be set first because ApplyMiniScreenWidth
    /// reads it.
    /// </summary>
    public void SetMiniScreenState(bool isMiniScreen)
    {
        if (isMiniScreen)
        {
           
            UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.isMiniScreen = true;
            // Vector3.zero counts as "no saved position", so an anchor saved exactly at the origin
            // is ignored and the image stays where it is.
            Vector3 miniScreenPosition = UIController.instance.pnSetting.GetComponent<PnSetting>().GetMinisScreenTransform();
            if (miniScreenPosition != Vector3.zero)
            {
                rawImage.GetComponent<RectTransform>().anchoredPosition = miniScreenPosition;
                UIController.instance.pnSetting.GetComponent<PnSetting>().ResolutionAnchor(miniScreenPosition);
            }
            ApplyMiniScreenWidth();
            ClampRawImageToCanvas();
        }
        else
        {
           
            // Saves the mini position before clearing the flag so it can be restored the next time
            // mini mode is turned on.
            UIController.instance.pnSetting.GetComponent<PnSetting>().MiniScreenAnchor(rawImage.GetComponent<RectTransform>().anchoredPosition);
            UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.isMiniScreen = false;
            // Gives the scene camera back the full reduced width in place of the mini width.
            ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionX = (int)fix_user_resolution.x;
            PlaceRawImageAtTaskbarCenter();
        }
        // Runs in both branches because the camera reference width may have changed.
        MainController.Instance.sceneCamera.CameraOrthographicSizeAdapter();
    }
    /// <summary>
    /// Widens the mini screen by 100, capped at the full reduced width; with fix width 960, a width
    /// of 800 becomes 900 and a width of 900 becomes 960.
    /// </summary>
    public void OnScreenWidthPlus()
    {
        if (UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.isMiniScreen)
        {
            if (UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.MiniScreenWidth < fix_user_resolution.x - 100.0f)
            {
                UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.MiniScreenWidth += 100;
            }
            else
            {
                UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.MiniScreenWidth =(int) fix_user_resolution.x;
            }
            ApplyMiniScreenWidth();
        }
    }
    /// <summary>
    /// Narrows the mini screen by 100 while it is wider than 200; at 200 or below it is set to 200,
    /// so 300 becomes 200 and 200 stays 200.
    /// </summary>
    public void OnScreenWidthMinus()
    {
        if (UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.isMiniScreen)
        {
            if (UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.MiniScreenWidth > 200.0f)
            {
                UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.MiniScreenWidth -= 100;
                // Set here right away; ApplyMiniScreenWidth below writes the same value again.
                ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionX = UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.MiniScreenWidth; 
            }
            else
            {
                UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.MiniScreenWidth = 200;
            }
            ApplyMiniScreenWidth();
        }
    }
    /// <summary>
    /// Uses the mini width as the scene camera's reference width only in mini mode; the
    /// orthographic size is adjusted in either mode.
    /// </summary>
    public void ApplyMiniScreenWidth()
    {
        if (UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.isMiniScreen)
        {
            ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionX = UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.MiniScreenWidth;
        }
        MainController.Instance.sceneCamera.CameraOrthographicSizeAdapter();
    }
    public void SetMiniScreenAnchorActive(bool isChange)
    {
        Debug.Log("Set MiniscreenMoveAnchor value to " + isChange);
        MiniScreenMoveAnchor.SetActive(isChange);
    }
    /// <summary>
    /// Sets the resolution step from a saved or chosen value and rebuilds the layout; unlike the
    /// plus/minus handlers it does not save the index.
    /// </summary>
    public void ApplyResolutionSetting(float num)
    {
        index = num;
        // Portrait when the window's height is equal to or greater than its width.
        bool isLandscape = Screen.width > Screen.height;
        Vector2 screenResolution = GetResolution();
        if (isLandscape)
        {
            user_resolution = new Vector2(Mathf.Max(screenResolution.x, screenResolution.y),
                Mathf.Min(screenResolution.x, screenResolution.y));
        }
        else
        {
            user_resolution = new Vector2(Mathf.Min(screenResolution.x, screenResolution.y),
                Mathf.Max(screenResolution.x, screenResolution.y));
        }
        Debug.Log("Run Script(ResolutionChange_01X) Screen is " + (isLandscape ? "Landscape" : "Portrait"));
        Debug.Log("Screen Resolution = " + screenResolution);
        Debug.Log("Current Resolution = " + user_resolution);
        // For example, 1920x1080 at step 1 gives 960x540.
        fix_user_resolution = new Vector2((float)(user_resolution.x * GetResolutionScale(num)), (float)(user_resolution.y * GetResolutionScale(num)));
        ApplyResolutionToLayout();
    }
    /// <summary>
    /// Raising the step shrinks the render size; it stops at step 3 and does not go below 480
    /// pixels on the long side.
    /// </summary>
    public void PlusResolution()
    {
        bool isLandscape = Screen.width > Screen.height;
        if (index >= 3f)
        {
            return;
        }
        float nextIndex = index + 1f;
        if (isLandscape)
        {
            // With a 1920-wide monitor, step 3 gives 480 and is allowed; with a 1280-wide monitor,
            // step 2 gives 426 and is refused.
            if ((int)(user_resolution.x * GetResolutionScale(nextIndex)) < 480)
            {
                return;
            }
        }
        else if ((int)(user_resolution.y * GetResolutionScale(nextIndex)) < 480)
        {
            return;
        }
        index = nextIndex;
        // Recomputed here as well as in ApplyResolutionToLayout, which reads the monitor again.
        fix_user_resolution = new Vector2(user_resolution.x * GetResolutionScale(index), user_resolution.y * GetResolutionScale(index));
        ApplyResolutionToLayout();
        UIController.instance.pnSetting.GetComponent<PnSetting>().SaveResolutionIndex();
        // Needed after the layout pass because that pass resets the scene camera to the full
        // reduced width, which would drop the mini width.
        ApplyMiniScreenWidth();
        ClampRawImageToCanvas();
    }
    /// <summary>
    /// Lowering the step enlarges the render size; it stops at step 0 and refuses a long side over
    /// 3840, so a 3840 monitor can still return to step 0.
    /// </summary>
    public void MinusResolution()
    {
        bool isLandscape = Screen.width > Screen.height;
        if (index <= 0f)
        {
            return;
        }
        float nextIndex = index - 1f;
        if (isLandscape)
        {
            // Same order of steps as PlusResolution: layout, save, mini width, clamp.
            if ((int)(user_resolution.x * GetResolutionScale(nextIndex)) > 3840)
            {
                return;
            }
        }
        else if ((int)(user_resolution.y * GetResolutionScale(nextIndex)) > 3840)
        {
            return;
        }
        index = nextIndex;
        fix_user_resolution = new Vector2(user_resolution.x * GetResolutionScale(index), user_resolution.y * GetResolutionScale(index));
        ApplyResolutionToLayout();
        UIController.instance.pnSetting.GetComponent<PnSetting>().SaveResolutionIndex();
        ApplyMiniScreenWidth();
        ClampRawImageToCanvas();
    }
    /// <summary>
    /// The integer labels are compared as floats, so only whole numbers 0 to 3 match.
    /// </summary>
    public float GetResolutionScale(float num)
    {
        switch (num)
        {
            case 0:
                return 1.0f;
            case 1:
                return 1.0f / 2.0f;
            case 2:
                return 1.0f / 3.0f;
            case 3:
                return 1.0f / 4.0f;
            // Any other step, such as 4 or 1.5, falls back to full size.
            default:
                return 1;
        }
    }
    /// <summary>
    /// Centres the image horizontally and lifts it by the taskbar height scaled down to the render
    /// resolution, then saves that as the resolution anchor; a TaskbarHeight component must be on
    /// the same object.
    /// </summary>
    public void PlaceRawImageAtTaskbarCenter()
    {
        rawImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, GetComponent<TaskbarHeight>().GetTaskbarHeight() * GetResolutionScale(index));
        UIController.instance.pnSetting.GetComponent<PnSetting>().ResolutionAnchor(rawImage.GetComponent<RectTransform>().anchoredPosition);
    }
    /// <summary>
    /// Applies the same edge limits as the drag in Update, then saves the result so the stored
    /// anchors match what is shown.
    /// </summary>
    public void ClampRawImageToCanvas()
    {
        Vector3 CurPos = rawImage.GetComponent<RectTransform>().anchoredPosition - rawImage.GetComponent<RectTransform>().sizeDelta / 2f;
        if (CurPos.x + ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionX / 2 > Canvas.GetComponent<RectTransform>().sizeDelta.x / 2f)
        {
            RectTransform anchor = rawImage.GetComponent<RectTransform>();
            Vector2 data = anchor.anchoredPosition;
            data.x = Canvas.GetComponent<RectTransform>().sizeDelta.x / 2f - ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionX / 2;
            anchor.anchoredPosition = data;
        }
        if (CurPos.x - ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionX / 2 < -Canvas.GetComponent<RectTransform>().sizeDelta.x / 2f)
        {
            RectTransform anchor = rawImage.GetComponent<RectTransform>();
            Vector2 data = anchor.anchoredPosition;
            data.x = -Canvas.GetComponent<RectTransform>().sizeDelta.x / 2f + ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionX / 2;
            anchor.anchoredPosition = data;
        }
        if (CurPos.y + ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionY / 5 > Canvas.GetComponent<RectTransform>().sizeDelta.y)
        {
            RectTransform anchor = rawImage.GetComponent<RectTransform>();
            Vector2 data = anchor.anchoredPosition;
            data.y = Canvas.GetComponent<RectTransform>().sizeDelta.y - ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionY / 5;
            anchor.anchoredPosition = data;
        }
        if (CurPos.y < 0)
        {
            RectTransform anchor = rawImage.GetComponent<RectTransform>();
            Vector2 data = anchor.anchoredPosition;
            data.y = 0;
            anchor.anchoredPosition = data;
        }
        // Saving here too means that callers such as the resolution buttons persist a clamped
        // position without a drag.
        UIController.instance.pnSetting.GetComponent<PnSetting>().ResolutionAnchor(rawImage.GetComponent<RectTransform>().anchoredPosition);
        if (UIController.instance.pnSetting.GetComponent<PnSetting>().settingData.isMiniScreen)
        {
            UIController.instance.pnSetting.GetComponent<PnSetting>().MiniScreenAnchor(rawImage.GetComponent<RectTransform>().anchoredPosition);
        }
       

    }
    /// <summary>
    /// Rebuilds cameras, canvas and render texture for the current index, keeping the image and sun
    /// button at the same relative place on the canvas.
    /// </summary>
    public void ApplyResolutionToLayout()
    {
        UIController.instance.pnSetting.GetComponent<PnSetting>().RefreshResolutionText(index);
        RectTransform objrect = MainController.Instance.btnSun.GetComponent<RectTransform>();
        float lastx = 0f;
        float lasty = 0f;
        if (objrect != null)
        {
            // The sun button's position is stored as a fraction of the old canvas size before the
            // canvas is resized; if the button has no RectTransform the fractions stay 0.
            lastx = objrect.anchoredPosition.x / Canvas.GetComponent<RectTransform>().sizeDelta.x;
            lasty = objrect.anchoredPosition.y / Canvas.GetComponent<RectTransform>().sizeDelta.y;
        }
        RectTransform rectTransform = rawImage.GetComponent<RectTransform>();
        // Same for the image, for example x 240 on a 960 canvas gives 0.25, which becomes 480 on a
        // 1920 canvas.
        prev_x = rectTransform.anchoredPosition.x / Canvas.GetComponent<RectTransform>().sizeDelta.x;
        prev_y = rectTransform.anchoredPosition.y / Canvas.GetComponent<RectTransform>().sizeDelta.y;
        bool isLandscape = Screen.width > Screen.height;
         
        Debug.Log("Screen is " + (isLandscape ? "Landscape" : "Portrait"));
        Debug.Log("User Screen = " + Screen.width + " x " + Screen.height);
        Vector2 screenResolution = GetResolution();
        if (isLandscape)
        {
            user_resolution = new Vector2(Mathf.Max(screenResolution.x, screenResolution.y),
                Mathf.Min(screenResolution.x, screenResolution.y));
        }
        else
        {
            user_resolution = new Vector2(Mathf.Min(screenResolution.x, screenResolution.y),
                Mathf.Max(screenResolution.x, screenResolution.y));
        }
        // The same derivation as ApplyResolutionSetting, repeated so that this method also works
        // when called by itself.
        fix_user_resolution = new Vector2((float)(user_resolution.x * GetResolutionScale(index)), (float)(user_resolution.y * GetResolutionScale(index)));
        Debug.Log("Index = " + GetResolutionScale(index)); 
        Debug.Log("Current Resolution = " + user_resolution);
        Debug.Log("Current FixResolution = " + fix_user_resolution);
        // Both cameras get the same reference size, which also overrides any mini width on the
        // scene camera.
        UICamera.GetComponent<PixelPerfectCamera>().refResolutionX = (int)fix_user_resolution.x;
        UICamera.GetComponent<PixelPerfectCamera>().refResolutionY = (int)fix_user_resolution.y;
        ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionX = (int)fix_user_resolution.x;
        ObjectsCamera.GetComponent<PixelPerfectCamera>().refResolutionY = (int)fix_user_resolution.y;

        if (isLandscape)
        {
            // Raises the camera by half the render height from a fixed base; with a height of 540
            // the camera sits at y = -814. Both orientations use the same value.
            ObjectsCamera.transform.position = new Vector3(0, -1084 + fix_user_resolution.y / 2, -800);
        }
        else
        {
            ObjectsCamera.transform.position = new Vector3(0, -1084 + fix_user_resolution.y / 2, -800);
        }
        Canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(fix_user_resolution.x, fix_user_resolution.y);
        // A new texture is made each time so that its size matches the new resolution; point
        // filtering keeps pixels sharp when the image scales it.
        RenderTexture renderTexture = new RenderTexture((int)fix_user_resolution.x, (int)fix_user_resolution.y, 24);
        renderTexture.format = RenderTextureFormat.ARGB32;
        renderTexture.filterMode = FilterMode.Point;
        ObjectsCamera.GetComponent<Camera>().targetTexture = renderTexture;

        rawImage.GetComponent<RawImage>().texture = renderTexture;
        // Restores the image at the same fraction of the new canvas size.
        rectTransform.anchoredPosition = new Vector2(prev_x * fix_user_resolution.x, prev_y * fix_user_resolution.y);
        if (MainController.Instance.wallAutoAdapter != null) MainController.Instance.wallAutoAdapter.RefreshWallLayout();
        if (MainController.Instance.sceneCamera != null) MainController.Instance.sceneCamera.CameraOrthographicSizeAdapter();
        float SunXscale = lastx * fix_user_resolution.x;
        float SunYscale = lasty * fix_user_resolution.y;
        // Restores the sun button at its old fraction after the layout-dependent components have
        // been refreshed.
        objrect.anchoredPosition = new Vector2(SunXscale, SunYscale);
        if (PnHeroManager.Instance != null)
        {
            // Refits the hero background to the new canvas height and then keeps it inside the
            // canvas, in that order.
            PnHeroManager.Instance.FitBackgroundHeight();
            PnHeroManager.Instance.ClampBackgroundToCanvas();
        }
        Debug.Log("Fixed resolution is " + fix_user_resolution.x + " x " + fix_user_resolution.y);
    }
}
