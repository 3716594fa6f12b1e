/*
 * Central UI hub reached through a static Instance and several alias properties, holding inspector
 * references to scene, persistent, menu and info panels. Init wires up hero panels, hero info and
 * inventory buttons, then hides every info panel. Floating tips all funnel into ShowTips, which
 * spawns a message prefab under SceneUI, and many alias methods forward to it unchanged. Building
 * portraits are cloned lazily from the pnBuildingPortrait template, one per building, tracked in
 * pnBuildingPortraitList and removed through ClosePortraitRb.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 界面总控：各个面板的引用、浮动提示、建筑头像面板
/// </summary>
public class UIController : MonoBehaviour
{
    /// <summary>
    /// Set in both Awake and Init, so the last instance to run either becomes the shared one, and
    /// the three aliases below always read it.
    /// </summary>
    public static UIController Instance { get; private set; }
    public static UIController instance => Instance;
    public static UIController Ins => Instance;
    public static UIController Inst => Instance;

    // 浮动提示的预制体（UISceneMsg）
    private const string SceneMsgPrefabPath = "Prefabs/UI/UISceneMsg";

    /// <summary>
    /// Only two kinds, used by ShowSimplePanel to choose a message colour.
    /// </summary>
    public enum tiptexttype
    {
        NORMAL,
        WARNING
    }

    [Header("场景")]
    public GameObject SceneUI;
    public GameObject SceneHandle;
    public GameObject homeImage;

    [Header("常驻界面")]
    public GameObject uISceneTop;
    public GameObject pnResource;
    public GameObject uIMainMenu;
    public GameObject pnAltarTalk;
    public GameObject ScreenGuidArrow;
    public GameObject UIMagic;
    public GameObject BtnCreateEgg;
    public GameObject foodConsumption_Object;
    public GameObject barBossHp;
    public GameObject barCrystalHp;

    [Header("主菜单面板")]
    public GameObject pnMonster;
    public GameObject pnCodex;
    public GameObject pnSetting;
    public GameObject pnGuild;
    public GameObject pnStats;
    public GameObject pnDecorate;
    public GameObject pnInventory;
    public GameObject pnDebug;

    [Header("信息面板")]
    public GameObject pnPopupComfirm;
    public GameObject pnGeneralInfo;
    public GameObject pnHeroInfo;
    public GameObject pnAltar;
    public GameObject pnAltarRite;
    public GameObject pnAltarVisitInfo;
    public GameObject pnAltarLvupInfo;
    public GameObject pnAltarJoinInfo;
    public GameObject pnCreateEggInfo;
    public GameObject pnEggInfo;
    public GameObject pnEggHatchInfo;
    public GameObject pnBuilding;
    public GameObject pnBuild;
    public GameObject pnBuildingInfo;
    public GameObject pnBuildingPortrait;
    public GameObject pnDecorateDefault;
    public GameObject pnDecorateInfo;
    public GameObject pnDecorateLvupInfo;
    public GameObject pnTownBuffCard;
    public GameObject pnTombInfo;
    public GameObject pnItemInfo;
    public GameObject pnLockInfo;
    public GameObject pnDropInfo;
    public GameObject pnMonsterInfo;
    public GameObject pnCostInfo;
    public GameObject pnCodexInfo;

    /// <summary>
    /// 每个建筑的头像面板（由 pnBuildingPortrait 复制）
    /// </summary>
    public List<GameObject> pnBuildingPortraitList = new List<GameObject>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Sets Instance again, initialises hero panels, hero info and inventory buttons, and calls
    /// closeAllPanel last so every info panel starts hidden whatever the earlier steps left active.
    /// </summary>
    public void Init()
    {
        Instance = this;
        // The true argument makes the search include inactive objects, so hero panels that start
        // hidden are initialised too.
        foreach (PnHeroManager pn in FindObjectsOfType<PnHeroManager>(true)) pn.InitializeSingleton();
        pnHeroInfo.GetComponent<PnHeroInfo>().init();
        pnInventory.GetComponent<PnInventory>().InitButtons();
        closeAllPanel();
    }

    /// <summary>
    /// 进入城镇后刷新顶部栏和资源栏
    /// </summary>
    public void InitTownUIStatus()
    {
        pnResource.GetComponent<PnResource>().RefreshDisplay();
        uISceneTop.GetComponent<UISceneTop>().UpdateHotBar();
    }

    #region 面板
    // 点选类的信息面板
    private GameObject[] InfoPanels()
    {
        // A new array is built on each call; pnPopupComfirm, pnAltarRite and the portrait template
        // are not in it, so closeAllPanel leaves them as they are.
        return new[] { pnHeroInfo, pnAltar, pnAltarVisitInfo, pnAltarLvupInfo, pnAltarJoinInfo, pnCreateEggInfo, pnEggInfo,
            pnEggHatchInfo, pnBuilding, pnBuild, pnBuildingInfo, pnDecorateDefault, pnDecorateInfo, pnDecorateLvupInfo, pnTownBuffCard,
            pnTombInfo, pnItemInfo, pnLockInfo, pnDropInfo, pnMonsterInfo, pnCostInfo, pnCodexInfo, pnGeneralInfo };
    }

    /// <summary>
    /// 关闭所有信息面板
    /// </summary>
    public void closeAllPanel()
    {
        foreach (GameObject panel in InfoPanels())
        {
            // Skips unassigned or destroyed references so one missing panel does not stop the rest
            // from closing.
            if (panel != null) panel.SetActive(false);
        }
    }

    /// <summary>
    /// Both aliases close the same list as closeAllPanel.
    /// </summary>
    public void HideAllPanels() => closeAllPanel();
    public void _closeShowing() => closeAllPanel();

    /// <summary>
    /// 打开英雄信息前关闭其他面板
    /// </summary>
    public void OpenHeroInfo()
    {
        // Closing first keeps the hero info panel as the only info panel open.
        closeAllPanel();
        pnHeroInfo.SetActive(true);
    }

    /// <summary>
    /// 关闭鼠标悬停提示
    /// </summary>
    public void hideTestTip()
    {
        // Delegates to the panel's own close routine instead of deactivating it directly.
        pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
    }

    /// <summary>
    /// 关闭装饰物操作面板
    /// </summary>
    public void HideCellMask()
    {
        pnDecorateDefault.SetActive(false);
    }

    /// <summary>
    /// 游戏画面隐藏时显示的家园图
    /// </summary>
    public void ShowHomeImage()
    {
        homeImage.SetActive(true);
    }
    #endregion

    #region 浮动提示
    /// <summary>
    /// 浮动提示：在鼠标处或目标处显示一条消息，过一会儿消失
    /// </summary>
    public void ShowTips(string msg, string msg_type, Transform target = null, float delay = 0f)
    {
        // 调用处混入了无意义的延迟常数，只接受几秒以内的延迟
        if (delay < 0f || delay > 5f) delay = 0f;
        // Each call loads the prefab through Resources and makes a new instance under SceneUI;
        // after the range check above, a delay of 3 passes through while 8 or -1 becomes 0.
        GameObject go = Instantiate(Resources.Load<GameObject>(SceneMsgPrefabPath), SceneUI.transform);
        go.GetComponent<UISceneMsg>().ShowMessageAtPosition(msg, msg_type, target, delay);
    }

    /// <summary>
    /// These aliases and those below forward every argument unchanged, so they share ShowTips'
    /// delay limit and prefab.
    /// </summary>
    public void ShowToast(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void ShowMessage(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void ShowNotice(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void PopupMessage(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void CreateToastMessage(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void AddTip(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void PopUpDialog(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void ShowFadeMessage(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void TopTipFloat(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void ShowWord(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void StartHelpTip(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void TipsWarning(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void ShowTip(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void ShowMessageBox(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void AlertHint(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void ShowFailMessage(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void ShowAlertHint(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);
    public void CreatAlert(string msg, string msg_type, Transform target = null, float delay = 0f) => ShowTips(msg, msg_type, target, delay);

    public void ShowSimplePanel(string msg, tiptexttype type, Transform target = null, float delay = 0f)
    {
        // WARNING gives MessageColor.Red and anything else gives MessageColor.Green.
        ShowTips(msg, type == tiptexttype.WARNING ? MessageColor.Red : MessageColor.Green, target, delay);
    }

    /// <summary>
    /// 需要玩家确认的提示：用确认弹窗显示
    /// </summary>
    public void AlertComfirm(string msg, string msg_type, Action onConfirm = null, float width = 510f)
    {
        // The button layout is fixed to "OKCancel"; msg, onConfirm and width go straight to the
        // popup, with null as the fourth argument.
        pnPopupComfirm.GetComponent<PnPopupComfirm>().Show(msg, "OKCancel", onConfirm, null, width);
    }
    #endregion

    #region 建筑头像
    /// <summary>
    /// 某个建筑的头像面板，没有则为null
    /// </summary>
    public PnBuildingPortrait getPnBuildingPortraitApi(BuildingController building)
    {
        // A null building yields null before the list is searched.
        if (building == null) return null;
        foreach (GameObject item in pnBuildingPortraitList)
        {
            // Linear search matching each portrait's bound building GameObject, skipping null
            // entries.
            if (item != null && item.GetComponent<PnBuildingPortrait>().building == building.gameObject)
            {
                return item.GetComponent<PnBuildingPortrait>();
            }
        }
        return null;
    }

    public PnBuildingPortrait GetPortraitByBuilding(BuildingController building) => getPnBuildingPortraitApi(building);

    /// <summary>
    /// 显示建筑的头像面板（第一次显示时创建）
    /// </summary>
    public void ShowPortrait(BuildingController building, float showDelay)
    {
        PnBuildingPortrait portrait = getPnBuildingPortraitApi(building);
        // First request for this building: clone the template as its sibling, activate it, bind it
        // and record it so later calls reuse the same panel.
        if (portrait == null)
        {
            GameObject go = Instantiate(pnBuildingPortrait, pnBuildingPortrait.transform.parent);
            go.SetActive(true);
            portrait = go.GetComponent<PnBuildingPortrait>();
            portrait.BindBuilding(building);
            pnBuildingPortraitList.Add(go);
        }
        // Runs for both new and reused portraits, so the delay applies every time.
        portrait.ShowForBuilding(building, showDelay);
    }

    /// <summary>
    /// 建筑已不存在：移除它的头像面板
    /// </summary>
    public void ClosePortraitRb(PnBuildingPortrait portrait)
    {
        // Removed from the list before Destroy, because Unity destroys the object only at the end
        // of the frame and a lookup in between must not find it.
        pnBuildingPortraitList.Remove(portrait.gameObject);
        Destroy(portrait.gameObject);
    }
    #endregion
}
