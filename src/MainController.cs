/*
 * Acts as the scene's single root controller. On Awake it claims the static Instance, fixes the
 * frame rate, preloads DataRegistry and hooks Unity's log callback. On Start it fetches or adds
 * the sibling manager components in a fixed order, initialises them, restores resolution and
 * window placement, and then resolves the startup save slot. While running it autosaves every 600
 * seconds, closes all panels when the window loses focus, and saves and backs up slots on quit.
 * Error, assert and exception logs are throttled and turned into a one-time opening of
 * DebugConsole through a coroutine, with a flag that keeps the coroutine's own logging from
 * re-entering the handler.
 */
using System;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MainController : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; a later instance destroys its GameObject, so other code
    /// reaches the managers through this one object.
    /// </summary>
    public static MainController Instance { get; private set; }
    public bool isDebugMode;
    public bool isOpenDebugMode;
    public bool isDeepDebugMode;
    public bool isLogActive;
    public bool isDemo;
    public GameObject DebugConsole;
    public DataRegistry cfgManager;
    
    TownMng townMng;
    public GameObject UICamera;
    public GameObject ObjectsCamera;
    public GameObject RenderTexture;

    public UIController uIController;
    public HintController hintController;

    public Canvas canvas; 
    public FXController fxController;
    public GameObject GameScene;
    public PlayerInputHandler playerInputHandler;
    public PlayerController playerController;
    public BuildMoveScene buildMoveScene;
    public BuildController buildController;
    public GameDataMng gameDataMng;
    public SaveManager saveManager;
    
    public TeamManager teamManager;
    public FriendshipMng friendshipMng;
    public ResolutionChange resolutionChange;
    public BtnSun btnSun;
    public WallAutoAdapter wallAutoAdapter;
    public I18N_Controller i18N_Controller;
    public MenuDataManager menuDataManager;
    public GoldTracker goldTracker;
    public SceneCamera sceneCamera;
    public HeroPseudoRandomManager heroPseudoRandomManager;
    public ActivityEventManager activityEventManager;
    public GameObject activityEventGobj;
    public GameObject tutorialGobj;
    public GameObject sceneCameraGobj;
    public AudioManager audioManager;
    public GameObject patrolMark;
    public GameObject titleGobj;
    public GameObject pn_event;
    public GameObject weaponPoolGobj;
    public DLCChecker dLC_Checker;
    /// <summary>
    /// Time.time of the last log that passed the throttle in HandleLog; with MinLogInterval of 1
    /// second, an error at 10.0 is handled, one at 10.4 is dropped and one at 11.0 is handled
    /// again.
    /// </summary>
    float _lastLogTime;
    const float MinLogInterval = 1f;

    /// <summary>
    /// Copy of the last accepted log, written by HandleLog and cleared by
    /// ActivateDebugConsoleNextFrame.
    /// </summary>
    string _pendingCondition;
    string _pendingStackTrace;
    LogType _pendingType;
    /// <summary>
    /// While true, HandleLog returns at once, so logs written by the coroutine itself do not start
    /// another round.
    /// </summary>
    bool _suppressDebugErrors;
    
    private float _lastSaveTime = 0f; // 记录上一次保存时间
    /// <summary>
    /// Replaces the thread's current culture with en-US and forces '.' as the decimal separator, so
    /// later number formatting and parsing on this thread does not follow the player's locale.
    /// </summary>
    private void UseEnglishNumberFormat()
    {
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
        System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator = ".";


    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Any open panel is closed whenever the application loses focus; regaining focus does
        // nothing here.
        if (!hasFocus)
        {
            // 失去焦点时关闭面板 
            uIController.closeAllPanel();
        }
    }

    private void Update()
    {
        // _lastSaveTime starts at 0, so the first save happens once Time.time reaches 600 and the
        // next at 1200 or just after, since the check runs once per frame.
        if(Time.time - _lastSaveTime >= 600f) // 检查是否超过600秒.自动保存游戏
        {
            saveManager.SaveCurrentSlot();
            _lastSaveTime = Time.time; // 更新上一次保存时间
        }
    }

    // Auto Save
    private void OnApplicationQuit()
    {
        // The current slot is saved before all slots are backed up, so the backup runs after the
        // final save of the session.
        saveManager.SaveCurrentSlot();
        saveManager.BackupAllSlots();
        Debug.Log("auto save!");
    }
    
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.Log("Destroy New!");
            Destroy(this.gameObject);
        }
        Application.targetFrameRate = 60;
        QualitySettings.vSyncCount = 0; // turn VSync off so targetFrameRate takes effect
        // DataRegistry data is preloaded in Awake so it is already loaded when this component's
        // Start runs.
        cfgManager = DataRegistry.Instance;
        cfgManager.PreloadAll();
        i18N_Controller = this.gameObject.GetComponent<I18N_Controller>()
                          ?? this.gameObject.AddComponent<I18N_Controller>();
        if (this.gameObject.GetComponent<GlobalHotkey>() == null)
        {
            this.gameObject.AddComponent<GlobalHotkey>();
        }
        
        // Subscribed here and removed in OnDestroy, so HandleLog sees every log raised while this
        // object lives.
        Application.logMessageReceived += HandleLog;
        
    }
    /// <summary>
    /// Steps run in a fixed sequence. UIController is only fetched, not added, so it must already
    /// be on this GameObject, and its Init runs before the later steps that use uIController.
    /// </summary>
    private void Start()
    {
        UseEnglishNumberFormat();
        saveManager = this.gameObject.GetComponent<SaveManager>()
                      ?? this.gameObject.AddComponent<SaveManager>();
        
        townMng = this.gameObject.GetComponent<TownMng>()
            ?? this.gameObject.AddComponent<TownMng>();
        townMng.InitializeTown();
        sceneCamera = sceneCameraGobj.GetComponent<SceneCamera>() ?? sceneCameraGobj.AddComponent<SceneCamera>();
        
        menuDataManager = this.gameObject.GetComponent<MenuDataManager>()
                          ?? this.gameObject.AddComponent<MenuDataManager>();
        menuDataManager.InitializeData();

        uIController = this.gameObject.GetComponent<UIController>();
        uIController.Init();
        hintController = this.gameObject.GetComponent<HintController>()
                         ?? this.gameObject.AddComponent<HintController>();
        fxController = this.gameObject.GetComponent<FXController>()
                       ?? this.gameObject.AddComponent<FXController>();
        fxController.LoadEffectPrefabs();
        if (weaponPoolGobj.GetComponent<WeaponPool>() == null)
        {
            weaponPoolGobj.AddComponent<WeaponPool>();
        }
        if (this.gameObject.GetComponent<SteamAch>() == null)
        {
            this.gameObject.AddComponent<SteamAch>();
        }

        playerInputHandler = this.gameObject.GetComponent<PlayerInputHandler>()
                             ?? this.gameObject.AddComponent<PlayerInputHandler>();
        playerController = this.gameObject.GetComponent<PlayerController>()
                           ?? this.gameObject.AddComponent<PlayerController>();
        buildMoveScene = this.gameObject.GetComponent<BuildMoveScene>()
                         ?? this.gameObject.AddComponent<BuildMoveScene>();
        buildMoveScene.Init();
        buildController = this.gameObject.GetComponent<BuildController>()
                          ?? this.gameObject.AddComponent<BuildController>();

        activityEventManager = activityEventGobj.GetComponent<ActivityEventManager>()
                               ?? this.gameObject.AddComponent<ActivityEventManager>();
        activityEventManager.Init();

        GameScene.SetActive(true);
        uIController.InitTownUIStatus();
        

        teamManager = this.gameObject.GetComponent<TeamManager>() ?? this.gameObject.AddComponent<TeamManager>();
        friendshipMng = this.gameObject.GetComponent<FriendshipMng>() ?? this.gameObject.AddComponent<FriendshipMng>();
        
        float resScale = uIController.pnSetting.GetComponent<PnSetting>().GetSavedResolutionIndex();
        
        resolutionChange.ApplyResolutionSetting(resScale);
        // A non-zero saved camera position is restored; Vector3.zero is treated as no saved
        // position, and the view is placed at the taskbar centre instead.
        if (uIController.pnSetting.GetComponent<PnSetting>().GetCamPos() != Vector3.zero)
        {
            uIController.pnSetting.GetComponent<PnSetting>().RestoreGameViewPosition();
        }
        else
        {
            resolutionChange.PlaceRawImageAtTaskbarCenter();
        }

        i18N_Controller.ResetLanguageState();
        goldTracker = this.gameObject.GetComponent<GoldTracker>() ?? this.gameObject.AddComponent<GoldTracker>();
        heroPseudoRandomManager = this.gameObject.GetComponent<HeroPseudoRandomManager>()
                                  ?? this.gameObject.AddComponent<HeroPseudoRandomManager>();
        AudioManager.Instance.PlayMusic("村城_平静", true);

        gameDataMng = this.gameObject.GetComponent<GameDataMng>() ?? this.gameObject.AddComponent<GameDataMng>();
        uIController.pnSetting.GetComponent<PnSetting>().PnSaveData.GetComponent<PnSaveData>().LoadDataIndex();
        btnSun.InitializeSun();
        uIController.SceneUI.SetActive(true);
        uIController.SceneHandle.SetActive(true);
        tutorialGobj.SetActive(true);
        titleGobj.SetActive(true);
        uIController.uISceneTop.SetActive(true);
        
        // The startup slot is resolved only after the scene UI, tutorial and title objects have
        // been activated.
        saveManager.ResolveStartupSlot();
        wallAutoAdapter.RefreshWallLayout();
        StartCoroutine(uIController.uISceneTop.GetComponent<UISceneTop>().RefreshDayCoin());
        // While the tutorial runs, the altar skin and altar hint toggles in settings are made
        // non-interactable; nothing here turns them back on.
        if (TutorialManager.Instance.isTutorialActive)
        { 
            UIController.Ins.pnSetting.GetComponent<PnSetting>().toggleDevSupportAltarSkin.interactable = false;
            UIController.Ins.pnSetting.GetComponent<PnSetting>().toggleAltarHint.interactable = false;
        }

    }
    
    /// <summary>
    /// Registered with Application.logMessageReceived. It reacts only to Error, Assert and
    /// Exception, does nothing while DebugConsole is already active, and lets at most one log per
    /// MinLogInterval through before starting the coroutine.
    /// </summary>
    private void HandleLog(string condition, string stackTrace, LogType type)
    {
        if (_suppressDebugErrors) return; // 避免递归

        // 只处理 Error / Assert / Exception
        switch (type)
        {
            case LogType.Error:
            case LogType.Assert:
            case LogType.Exception:
                // 关键：检查 DebugConsole 在主线程上是否已经激活
                if (DebugConsole != null && DebugConsole.activeSelf)
                {
                    // 已经开启，就啥都不做
                    return;
                }
                break;
            default:
                return;
        }
        // Time.time is scaled game time, so the cooldown follows the game clock.
        float now = Time.time;
        if (now - _lastLogTime < MinLogInterval)
            return;            // 冷却没好，先不处理
        _lastLogTime = now;
        // 保存下来，等主线程处理
        _pendingCondition = condition;
        _pendingStackTrace = stackTrace;
        _pendingType = type;
        // Opening the console is left to a coroutine, so it happens over the following frames
        // rather than inside the log callback.
        StartCoroutine(ActivateDebugConsoleNextFrame());
    }
    /// <summary>
    /// Activates DebugConsole only if it exists and is inactive, then waits two frames before
    /// clearing the pending log and writing the translated message.
    /// </summary>
    private IEnumerator ActivateDebugConsoleNextFrame()
    {
        // 1) 开启 DebugConsole
        if (DebugConsole != null && !DebugConsole.activeSelf)
        {
            DebugConsole.SetActive(true);
            yield return null;
        }
        else
        {
            // 没有 DebugConsole 或已经开着，就结束
            yield break;
        }
        yield return null;

        // 2) 清除刚才截取的那条日志
        if (!string.IsNullOrEmpty(_pendingCondition))
        {
            _suppressDebugErrors = true;
            _suppressDebugErrors = false;
            _pendingCondition = null;
            _pendingStackTrace = null;
        }

        // 3) 再打印文本
        _suppressDebugErrors = true;
        string text = MainController.Instance.i18N_Controller.Translate("报错", null);
        Debug.Log(text);
        Debug.LogError(text);
        _suppressDebugErrors = false;
    }

    private void OnDestroy()
    {
        Application.logMessageReceived -= HandleLog;
    }
    
    /// <summary>
    /// The callback passed here saves the current slot and then calls Application.Quit, so quitting
    /// from this popup always saves first.
    /// </summary>
    public void PlayQuitPopupConfirm()
    {
        UIController.Ins.pnPopupComfirm.GetComponent<PnPopupComfirm>().Show(
            i18N_Controller.TryTranslate("[popup_ComfirmQuit]退出游戏前是否保存", null), 
            "保存游戏", 
            () => {Debug.Log("保存退出");MainController.Instance.saveManager.SaveCurrentSlot();Application.Quit();}, 
            null, 
            510f);
    }
    /// <summary>
    /// Moves ObjectsCamera to the given x while keeping its own y and z; SetObjectsCameraPosX and
    /// SetObjectsCameraLeft below do the same.
    /// </summary>
    public void SetObjectsCameraX(Vector3 cameraPointPos)
    {
        ObjectsCamera.transform.position = new Vector3(cameraPointPos.x, ObjectsCamera.transform.position.y, ObjectsCamera.transform.position.z);
    }

    public void SetObjectsCameraPosX(Vector3 cameraPointPos)
    {
        ObjectsCamera.transform.position = new Vector3(cameraPointPos.x, ObjectsCamera.transform.position.y, ObjectsCamera.transform.position.z);
    }

    public void SetObjectsCameraLeft(Vector3 cameraPointPos)
    {
        ObjectsCamera.transform.position = new Vector3(cameraPointPos.x, ObjectsCamera.transform.position.y, ObjectsCamera.transform.position.z);
    }

}
