/*
 * Runs a draggable on-screen button that switches between a sun state, which shows the game scene
 * and a coin-collect button, and a moon state, which hides the scene and can show message badges.
 * InitializeSun must be called first: it sets the static Instance, caches the canvas, hooks the
 * coin button's pointer events and restores the saved button position. The pointer handlers share
 * dragTimeCount, so one press becomes either a drag that saves the position or a click that
 * toggles the state. Update clamps the button on screen every frame, refreshes badges while in
 * moon mode, and syncs coin button visibility every two seconds. Switching back to sun uses Win32
 * calls to restore and raise this process's own window.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEngine.UI.CanvasScaler;


public class BtnSun : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Assigned only in InitializeSun, so it stays null until that call.
    /// </summary>
    public static BtnSun Instance;

    const float dragInterval = 2.0f;
    const int SW_SHOWNORMAL = 1;      //激活窗口并将其恢复到原始大小
    const int SW_SHOW = 5;            //激活窗口并以当前大小和位置显示
    const int SW_RESTORE = 9;         //从最小化状态恢复到之前的原始状态


    RectTransform rectTransform;
    public RectTransform originRectTransform;
    float screenWidth;
    float screenHeight;

    public GameObject RawImage;
    public GameObject SceneHandle;
    public GameObject msgMark;


    public int coin_msg_count = 0;      //金币相关消息数量
    public int egg_msg_count = 0;       //孵蛋相关消息数量

    public GameObject msg_panel;
    public GameObject coin_msg;
    public TMPro.TextMeshProUGUI coin_msg_text;
    public GameObject egg_msg;
    public TMPro.TextMeshProUGUI egg_msg_text;
    public GameObject boss_msg;
    public GameObject sacrifice_msg;
    private List<string> egg_msg_list = new List<string>();//孵蛋列表
    public GameObject btn_coin;

    /// <summary>
    /// Seconds since the last pointer press. OnPointerDown resets it, and OnDrag and OnPointerUp
    /// read it to tell a drag (over 0.15 s) from a click.
    /// </summary>
    float dragTimeCount = 0f;
    /// <summary>
    /// Starts at 2.0 so the first Update runs the two-second coin check at once instead of waiting
    /// two seconds.
    /// </summary>
    float msgTimeCount = 2.0f;

    /// <summary>
    /// True in sun mode. Update reads it to choose between badge refreshing (moon) and coin button
    /// syncing (sun).
    /// </summary>
    public bool isSun = true;

    Canvas m_canvas;

    #region InputMng方式需要的函数和变量
    [DllImport("user32.dll")]
    static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
    [DllImport("user32.dll")]
    static extern IntPtr GetActiveWindow();
    [DllImport("user32.dll")]
    static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

    [DllImport("user32.dll")]
    static extern bool SetForegroundWindow(IntPtr hWnd);
    [DllImport("user32.dll")]
    static extern IntPtr GetForegroundWindow();
    [DllImport("user32.dll")]
    private static extern bool BringWindowToTop(IntPtr hWnd);
    #endregion

    private void Start()
    {

    }

    public void InitializeSun()
    {
        // Must run before anything reads BtnSun.Instance.
        Instance = this;
        rectTransform = (RectTransform)transform;
        m_canvas = MainController.Instance.canvas;
        screenWidth = m_canvas.GetComponent<RectTransform>().rect.width;
        screenHeight = m_canvas.GetComponent<RectTransform>().rect.height;
        btn_coin.GetComponent<InfoMouseEvent>().OnEnterChanged += OnBtnCoinEnter;
        btn_coin.GetComponent<InfoMouseEvent>().OnExitChanged += OnBtnCoinExit;
        btn_coin.GetComponent<InfoMouseEvent>().OnPointerDownChanged += OnBtnCoinDown;

        // Runs after the canvas size is cached so that the restored position can be clamped to it.
        InitButtonPosition();
    }

    public void OnBtnCoinDown()
    {
        TownMng.Instance.CollectAllIncome();
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
        // Update can show the button again within two seconds if HasTaxToCollect still returns
        // true.
        btn_coin.SetActive(false);
    }

    void Update()
    {
        // Clamping every frame keeps the button inside the canvas after a window resize, not only
        // after a drag.
        OnScreenResized();
        dragTimeCount += Time.deltaTime;
        // Badges refresh every frame, but only in moon mode and only when the isMoonMsg setting is
        // on.
        if (!isSun && UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.isMoonMsg)
        {
            RefreshMessageMarks();
        }
        msgTimeCount += Time.deltaTime;
        if (msgTimeCount >= 2.0f)
        {
            msgTimeCount = 0;
            bool hasCoinBuilding = TownMng.Instance.HasTaxToCollect();
            // Sun mode only, because ToggleSun hides the coin button when switching to moon and
            // this keeps it hidden.
            if(btn_coin.activeSelf!= hasCoinBuilding && isSun)
            {
                btn_coin.SetActive(hasCoinBuilding);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        dragTimeCount = 0;
    }

    public void SwitchSkyOrMoon()
    {
        // The coroutine delays the toggle by one frame, so the state changes on the next frame
        // instead of during this call.
        StartCoroutine(ToggleSunNextFrame());
    }

    public void OnDrag(PointerEventData data)
    {
        // Presses shorter than 0.15 s do not move the button, so a quick click does not nudge it.
        if (dragTimeCount > 0.15f)
        {
            Vector2 localPoint;
            // The pointer is converted to canvas-local coordinates and used directly as
            // anchoredPosition, so the button's center follows the pointer.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_canvas.transform as RectTransform, data.position, data.pressEventCamera, out localPoint))
            {
                rectTransform.anchoredPosition = localPoint;
            }
        }
    }

    private IEnumerator ToggleSunNextFrame()
    {
        yield return null;
        ToggleSun();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // The same 0.15 s threshold as OnDrag: a long press is a drag, so its final position is
        // saved and no toggle happens.
        if (dragTimeCount > 0.15f)
        {
            SaveButtonPosition();
            dragTimeCount = 0;
            return;
        }

        ToggleSun();
        dragTimeCount = 0;
    }

    public void ToggleSun()
    {
        SteamAchievementMng.Instance.CountSunToggles();
        // The current mode is read from RawImage's active state, not from isSun. An active scene
        // image means the button switches to moon.
        if (RawImage.activeSelf)
        {
            isSun = false;
            GetComponent<Image>().sprite = Resources.Load<Sprite>("Texture/Common_BTN/BTN_Sun");
            btn_coin.gameObject.SetActive(false);
            RawImage.SetActive(false);
            SceneHandle.SetActive(false);
            if (!UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.isAllPortrait)
            {
                // The home image is shown only when isAllPortrait is off.
                UIController.Instance.ShowHomeImage();
            }
            UnityEngine.Debug.Log("pp Close Game When Open Enter.");
            return;
        }

        isSun = true;
        GetComponent<Image>().sprite = Resources.Load<Sprite>("Texture/Common_BTN/BTN_Sun_Light");
        // The coin button is restored right away instead of waiting for Update's two-second check.
        btn_coin.gameObject.SetActive(TownMng.Instance.HasTaxToCollect());
        RawImage.SetActive(true);
        SceneHandle.SetActive(true);
        msg_panel.SetActive(false);
        msgMark.SetActive(false);
        // Clears the egg list and hides the badges that moon mode filled in.
        egg_msg_list.Clear();
        ReActiveSunWindow();
        UnityEngine.Debug.Log("pp Open Game When Open Enter.");
    }

    public void OnClick()
    {
    }


    private void OnScreenResized()
    {
        if (m_canvas == null)
        {
            return;
        }
        screenWidth = m_canvas.GetComponent<RectTransform>().rect.width;
        screenHeight = m_canvas.GetComponent<RectTransform>().rect.height;
        Vector2 anchoredPos = rectTransform.anchoredPosition;
        // The button stays 15 units inside each edge. For example, a canvas 1920 wide allows x
        // from -945 to 945.
        anchoredPos.x = Mathf.Clamp(anchoredPos.x, -screenWidth / 2 + 15, screenWidth / 2 - 15);
        anchoredPos.y = Mathf.Clamp(anchoredPos.y, -screenHeight / 2 + 15, screenHeight / 2 - 15);
        rectTransform.anchoredPosition = anchoredPos;
    }


    public void RefreshMessageMarks()
    {
        // Rebuilds all badge state from scratch on each call, so counts never carry over between
        // frames.
        bool have_coin_msg = false;
        bool have_egg_msg = false;
        bool have_boss_msg = false;
        bool have_sacrifice_msg = false;

        //重置相关数据
        coin_msg_count = 0;
        egg_msg_count = 0;
        egg_msg_list.Clear();
        //加载相关数据
        foreach (GameObject item in TownMng.Instance.buildings)
        {
            if (item.GetComponent<BuildingController>().GetBuildType() == BuildType.Building)
            {
                // A building counts as a coin message once its tax has reached or passed taxMax.
                if (item.GetComponent<BuildingController>().buildingUnit.tax >= item.GetComponent<BuildingController>().buildingUnit.taxMax)
                {
                    ++coin_msg_count;
                    have_coin_msg = true;
                }
                foreach (string uid in item.GetComponent<BuildingController>().buildingUnit.residents)
                {
                    // An egg counts only if FindEgg2 finds it and its hatch has finished.
                    if (TownMng.Instance.FindEgg2(uid) != null && TownMng.Instance.FindEgg2(uid).eggUnit.isHatchFinished)
                    {
                        // The same resident uid can appear in more than one building, so it is
                        // counted only once. Two buildings listing one finished egg give
                        // egg_msg_count 1.
                        if ((!egg_msg_list.Contains(uid)))
                        {
                            egg_msg_list.Add(uid);
                        }
                    }
                }
            }
        }
        if (egg_msg_list.Count > 0)
        {//更新动态数据：孵蛋状态数量
            egg_msg_count = egg_msg_list.Count;
            have_egg_msg = true;
        }
        
        // The sacrifice badge appears once the altar's rite cooldown has reached zero or below.
        if(TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.riteCDremaining <= 0)
        {
            have_sacrifice_msg = true;
        }
        if (TownMng.Instance.HotPoints >= TownMng.Instance.HotPointsNeeded)
        {   //更新动态数据：显示boss发怒状态图标
            have_boss_msg = true;
        }
        //更新动态数据：是否拥有金币状态数量
        coin_msg_text.text = coin_msg_count.ToString();
        egg_msg_text.text = egg_msg_count.ToString();

        coin_msg.SetActive(have_coin_msg);
        egg_msg.SetActive(have_egg_msg);
        boss_msg.SetActive(have_boss_msg);
        sacrifice_msg.SetActive(have_sacrifice_msg);
        // The mark and the panel share one condition: both show if any of the four badges is
        // active.
        msgMark.SetActive(have_coin_msg || have_egg_msg || have_boss_msg || have_sacrifice_msg);
        msg_panel.SetActive(have_coin_msg || have_egg_msg || have_boss_msg || have_sacrifice_msg);
    }

    private void InitButtonPosition()
    {
        // Both keys must exist. If either is missing, the button falls back to the origin
        // position.
        if (PlayerPrefs.HasKey("PlayGamePosX") && PlayerPrefs.HasKey("PlayGamePosY"))
        {
            float storedX = PlayerPrefs.GetFloat("PlayGamePosX");
            float storedY = PlayerPrefs.GetFloat("PlayGamePosY");
            rectTransform.anchoredPosition = new Vector2(storedX, storedY);
            UnityEngine.Debug.Log("Restored saved position: " + rectTransform.anchoredPosition);
        }
        else
        {
            // This sets the world position from originRectTransform, not anchoredPosition, so the
            // origin can sit in any parent.
            transform.position = originRectTransform.position;
            UnityEngine.Debug.Log("No saved position found, using origin.");
        }
        // Clamps a saved position that may lie outside a canvas that is now smaller.
        OnScreenResized();
    }

    private void OnBtnCoinEnter()
    {
        // The hint is placed 5 world units below the coin button.
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.Translate(LanguageKey.CoinInfo), "", btn_coin.transform.position + new Vector3(0, -5, 0));
    }
    private void OnBtnCoinExit()
    {
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
    }


    /// <summary>
    /// 设置太阳游戏置顶的方法。原理是：找到当前应用程序的窗口句柄，通过Windows API 的ShowWindow方法激活窗口。然后BringWindowToTop方法和SetForegroundWindow确保窗口被带到前台。这样就能实现按下按钮后窗口置顶的效果。
    /// </summary>
    void ReActiveSunWindow()
    {
        // Exceptions are logged instead of thrown, so a failed Win32 call never interrupts
        // ToggleSun.
        try
        {
            IntPtr windowHandle = GetUnityWindowHandle();

            // IntPtr.Zero means every lookup in GetUnityWindowHandle failed, so no window call is
            // made.
            if (windowHandle != IntPtr.Zero)
            {
                // 先激活窗口
                ShowWindow(windowHandle, SW_RESTORE);

                // 然后将窗口带到前台
                BringWindowToTop(windowHandle);
                // Runs after ShowWindow with SW_RESTORE (9), so a minimized window is restored
                // before it is raised.
                SetForegroundWindow(windowHandle);

                UnityEngine.Debug.Log("Reactivated Window");
            }
            else
            {
                UnityEngine.Debug.LogWarning("No Window Handle Found.");
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("ReActiveSunWindow Crashed:" + e.Message);
        }
    }

    private void SaveButtonPosition()
    {
        if (rectTransform != null)
        {
            // Uses the same keys that InitButtonPosition reads. PlayerPrefs.Save writes them at
            // once rather than at a later point.
            PlayerPrefs.SetFloat("PlayGamePosX", rectTransform.anchoredPosition.x);
            PlayerPrefs.SetFloat("PlayGamePosY", rectTransform.anchoredPosition.y);
            PlayerPrefs.Save();
            UnityEngine.Debug.Log("Position Data Saved: " + rectTransform.anchoredPosition);
        }
    }

    /// <summary>
    /// 找到当前应用程序的窗口句柄。窗口句柄是操作系统用来标识窗口的唯一ID。
    /// </summary>
    /// <returns></returns>
    private IntPtr GetUnityWindowHandle()
    {
        try
        {
            // 方法1：尝试通过产品名称查找窗口
            string productName = Application.productName;
            // Each handle FindWindow returns is checked with IsOur, because another process may
            // have a window with the same title.
            IntPtr hwnd = FindWindow(null, productName);
            if (hwnd != IntPtr.Zero && IsOur(hwnd))
            {
                UnityEngine.Debug.Log("Found window by product name: " + productName);
                return hwnd;
            }

            // 尝试不同的窗口标题
            string[] windowTitles = {
                Application.productName,
                $"{Application.productName}unity3d(Win,D3D11)",
                Application.productName,
                "NotRunningInEditorTitleBar",
                System.IO.Path.GetFileNameWithoutExtension(Application.dataPath)
            };

            // The titles are tried in order and the first one that belongs to this process wins.
            foreach (string title in windowTitles)
            {

                // 尝试仅通过标题查找
                hwnd = FindWindow(null, title);
                if (hwnd != IntPtr.Zero && IsOur(hwnd))
                {
                    UnityEngine.Debug.Log("Found window by title: " + title);
                    return hwnd;
                }

            }

            // 方法2：尝试获取当前活动窗口（作为后备方案）
            IntPtr activeWindow = GetActiveWindow();
            // Last fallback: the active window, still checked against this process.
            if (activeWindow != IntPtr.Zero && IsOur(activeWindow))
            {
                UnityEngine.Debug.Log("Using active window as fallback");
                return activeWindow;
            }

            UnityEngine.Debug.LogWarning("Window handle not found, please try another way");
            return IntPtr.Zero;
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError("GetUnityWindowHandle Crashed: " + ex.Message);
            // Any exception gives the same IntPtr.Zero result as not finding a window.
            return IntPtr.Zero;
        }
    }

    bool IsOur(IntPtr hwnd)
    {
        try
        {
            // Compares the process id that owns the window with the current process id. Any
            // exception counts as not ours.
            GetWindowThreadProcessId(hwnd, out uint windowProcessId);
            uint currentProcessId = (uint)Process.GetCurrentProcess().Id;
            return windowProcessId == currentProcessId;
        }
        catch
        {
            return false;
        }
    }
}
