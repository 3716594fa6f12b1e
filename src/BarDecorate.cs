/*
 * Drives one cell of the decoration menu: it reads a DecorateData record and switches the cell
 * between three looks (locked, unlocked blueprint, created) by toggling CanvasGroups instead of
 * activating objects. Start wires the build, level-up, recycle and create buttons and their hover
 * handlers. It also subscribes to TownMng.OnItemChanged, so every item change reruns
 * RefreshDisplayCore. Create and upgrade check materials and the "tablet" resource, spend them
 * through TownMng and the shared inventory dictionary, change the record, then redraw. A per-cell
 * red dot keyed by the decoration id fires when the item becomes unlocked and is marked seen on
 * hover, while Update keeps the create button current and blinks the placement cost once per
 * second.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BarDecorate : MonoBehaviour
{
    /// <summary>
    /// Record this cell shows and changes; it is assigned from outside. Update and the red-dot
    /// helpers tolerate null, but the button handlers and RefreshDisplayCore dereference it
    /// directly.
    /// </summary>
    public DecorateData data;
    public TextMeshProUGUI t_consume;
    public GameObject icon_consume;
    public GameObject small_bg;
    public TextMeshProUGUI t_lv;
    public GameObject t_blueprint;
    public GameObject t_isbuild;
    public GameObject img_lvup;
    public GameObject red_point;
    public Button btn_build;
    public Button btn_lvup;
    public Button btn_recycle;
    public Button btn_create;
    public Image img_decorate;
    public Image img_ground;
    public Image img_bg;
    /// <summary>
    /// Background sprites picked by state in RefreshDisplayCore: lock when neither unlocked nor
    /// created, blueprint when unlocked but not created, and isbuild or unbuild for created cells
    /// depending on is_build.
    /// </summary>
    public Sprite img_bg_blueprint;
    public Sprite img_bg_unbuild;
    public Sprite img_bg_isbuild;
    public Sprite img_bg_lock;
    /// <summary>
    /// Swapped onto btn_build: replace when the decoration is already placed, build otherwise.
    /// </summary>
    public Sprite img_bt_replace;
    public Sprite img_bt_build;
    /// <summary>
    /// Create-button sprites chosen to match its interactable flag, so the look and the
    /// clickability always change together.
    /// </summary>
    public Sprite img_btn_create_nonInteractable;
    public Sprite img_btn_create_interactable;
    public GameObject icon_isbuild;
    public GameObject mask;
    /// <summary>
    /// Guards RegisterRedDotListeners so the static OnRedDotChanged subscription and the bar
    /// registration happen once; OnDestroy undoes both.
    /// </summary>
    bool IsListenerRegistered = false;
    /// <summary>
    /// Holds the unlock state seen on the previous refresh, so redDotRefActions reacts only to a
    /// change from locked to unlocked.
    /// </summary>
    private bool wasUnlockedBefore = false; // 是否已解锁, 是就没有红点

    /// <summary>
    /// Path of the sprite last put on img_decorate; comparing it with the table path means the
    /// sprite is reassigned and resized only when the path changes.
    /// </summary>
    string currentSpritePath = string.Empty;
    /// <summary>
    /// Static, so every cell shares one cache of loaded sprites; entries are never removed, and a
    /// failed load stores null under that path.
    /// </summary>
    private static Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();

    /// <summary>
    /// Seconds accumulated towards the next blink; reset when a placed cell is redrawn.
    /// </summary>
    private float timer = 0f;
    /// <summary>
    /// True while the cost is shown and false while the built label is shown; Update flips it every
    /// interval.
    /// </summary>
    private bool isConsumeActive = true;

    /// <summary>
    /// Blink period in seconds; at 60 fps the timer reaches it after about 60 frames, then resets
    /// and flips isConsumeActive.
    /// </summary>
    private const float interval = 1f;

    /// <summary>
    /// The same delegate instance must be passed to -= in OnDestroy, otherwise the subscription
    /// would not be removed.
    /// </summary>
    private Action onDataChangedHandler;  // 缓存Action引用

    /// <summary>
    /// Set by the owner; Update does nothing while this group is fully transparent.
    /// </summary>
    [HideInInspector] public CanvasGroup parentCanvasGroup; // 父画布组

    /// <summary>
    /// Remembers each object's CanvasGroup so setCanvasGroup does not search for it on every
    /// refresh; cleared on destroy.
    /// </summary>
    private Dictionary<GameObject, CanvasGroup> uiGroupCache = new Dictionary<GameObject, CanvasGroup>();

    /// <summary>
    /// btn_build handler. For a placed decoration it spawns a fresh prefab under the scene's
    /// "decorate" child and enters edit mode with the existing object and true. Otherwise it spawns
    /// a blueprint plus the real prefab and enters edit mode with false.
    /// </summary>
    public void OnBuild()
    {
        Debug.Log("OnBuild");

        if (data.is_build)
        {
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>(BuildDataTable.Find(data.id.ToString()).GetPrefabPath()), MainController.Instance.GameScene.transform.Find("decorate").transform);

            GameObject baroom = TownMng.Instance.FindDecorate(data.id.ToString());
            MainController.Instance.buildController.EnterBuildingEditMode(baroom, go, true);
            return;
        }

        // MaxLevel is passed as the placement cost here, the same number shown in t_consume;
        // nothing is spawned when it cannot be afforded.
        if (!MenuDataManager.Instance.CanAddTablet(data.MaxLevel)) return;

        //生成蓝图 生成 建造中的建筑
        GameObject go2 = GameObject.Instantiate(Resources.Load<GameObject>(BuildDataTable.Find(data.id.ToString()).GetBlueprintPrefabPath()), MainController.Instance.GameScene.transform.Find("decorate").transform);
        // The blueprint is given the record before edit mode starts, so its controller knows which
        // decoration it stands for.
        go2.GetComponent<DecorateController>().LoadData(data, true);

        GameObject go3 = GameObject.Instantiate(Resources.Load<GameObject>(BuildDataTable.Find(data.id.ToString()).GetPrefabPath()), MainController.Instance.GameScene.transform.Find("decorate").transform);
        MainController.Instance.buildController.EnterBuildingEditMode(go2, go3, false);
    }

    /// <summary>
    /// Only acts for placed decorations. Depending on isConsumeActive it shows the MaxLevel cost in
    /// grey, or hides the cost and shows the built label instead.
    /// </summary>
    void RefreshConsumeAlpha()
    {
        if (data == null) { return; }
        if (!data.is_build) { return; }

        if (isConsumeActive)
        {
            setCanvasGroup(icon_consume, true);
            setCanvasGroup(t_consume.gameObject, true);
            t_consume.text = data.MaxLevel.ToString();
            t_consume.color = new Color(0.65f, 0.65f, 0.65f, 1f);

            setCanvasGroup(t_isbuild.gameObject, false);
        }
        else
        {
            setCanvasGroup(icon_consume, false);
            setCanvasGroup(t_consume.gameObject, false);

            setCanvasGroup(t_isbuild.gameObject, true);
        }
    }

    /// <summary>
    /// Closes both the general hint and the level-up panel; used as the level-up button's exit
    /// handler and to refresh the panel after an upgrade.
    /// </summary>
    public void CloseLevelUpInfo()
    {
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
        UIController.Instance.pnDecorateLvupInfo.GetComponent<PnDecorateLvupInfo>().ClosePanel();
    }

    // 鼠标离开btn
    public void CloseGeneralInfoOnExit()
    {
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
    }

    // 鼠标进入btn
    public void OpenBuildTip()
    {
        // The hint text depends on placement: placed items get the tear-down text, unplaced ones
        // the place text, anchored at the button.
        if (data.is_build)
        {
            UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.GetLanguage_CommonStr(CommonStr.tear_ornament, null), I18N.c_language, btn_build.transform.position);
        }
        else
        {
            UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.GetLanguage_CommonStr(CommonStr.place_ornament, null), I18N.c_language, btn_build.transform.position);
        }
    }

    // 鼠标进入btn
    public void OpenRecycleTip()
    {
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.GetLanguage_CommonStr(CommonStr.tear_ornament, null), I18N.c_language, btn_recycle.transform.position);
    }

    // 鼠标离开btn
    public void CloseGeneralPanelOnRecycleExit()
    {
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
    }

    /// <summary>
    /// btn_lvup handler: check the level cap, check costs for the current level, spend them, raise
    /// lv, play the effect, then redraw and reopen the level-up info.
    /// </summary>
    public void TryUpgradeFromPanel()
    {
        Debug.Log("Upgrade :" + data.lv);
        Debug.Log("Upgrade :" + data.GetMaxLevelLabel());

        // The max label is parsed as an int; with lv 3 and a label of "3" the upgrade is refused
        // and a warning is shown.
        if (data.lv >= int.Parse(data.GetMaxLevelLabel()))
        {
            UIController.Instance.ShowSimplePanel(MainController.Instance.i18N_Controller.GetLanguage_CommonStr(CommonStr.building_upgrate_fail_has_max, null), UIController.tiptexttype.WARNING, null, 0f);
            return;
        }
        // Costs are read with the current lv, before the increment, so the tablet amount from
        // GetEntryTitle and the pipe counts are the price of leaving this level.
        if (TownMng.Instance.CanMeetLimit("tablet", int.Parse(MenuDataManager.Instance.FindDecorateById(data.id).GetEntryTitle(data.lv)), "tablet") && TownMng.Instance.ValidateRequirements(MenuDataManager.Instance.FindDecorateById(data.id).ReadPipeCounts(data.lv)))
        {

            if (data.is_build)
            {
                // For placed decorations the scene effect is removed before the level changes;
                // this assumes FindDecorate finds the object.
                TownMng.Instance.FindDecorate(data.id.ToString()).GetComponent<DecorateController>().RemoveEffect();
            }

            TownMng.Instance.TrySpendCurrency("tablet", int.Parse(MenuDataManager.Instance.FindDecorateById(data.id).GetEntryTitle(data.lv)), "tablet");

            TownMng.Instance.TrySpendAll(MenuDataManager.Instance.FindDecorateById(data.id).ReadPipeCounts(data.lv));

            // Incremented only after both spends, so the amounts charged belong to the old level.
            data.lv++;

            // 粒子特效
            GameObject building = TownMng.Instance.FindDecorate(data.id.ToString());
            // The effect is spawned only when a scene object exists; it needs a child named
            // FX_Point_Top.
            if (building != null)
            {
                FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_lvup,
                    building.transform.Find("FX_Point_Top").transform, 15f);
            }


            // Redraw first, then close and reopen the level-up info so it shows the next level's
            // numbers.
            RefreshDisplayCore();
            CloseLevelUpInfo();
            OpenLevelUpInfo();
        }
        else
        {
            UIController.Instance.ShowSimplePanel(MainController.Instance.i18N_Controller.GetLanguage_CommonStr(CommonStr.resources_not_enough, null), UIController.tiptexttype.WARNING, null, 0f);

        }
        // Runs after either branch, so a placed decoration gets OnBuilt whether or not the upgrade
        // went through.
        if (data.is_build)
        {
            TownMng.Instance.FindDecorate(data.id.ToString()).GetComponent<DecorateController>().OnBuilt();
        }
    }

    /// <summary>
    /// Hovering the mask marks the cell's red dot as seen, but only once the item is unlocked; the
    /// info panel opens in every case.
    /// </summary>
    public void OpenDecorateInfoOnMaskEnter()
    {
        if (data != null && data.is_unlock && RedDotManager.Instance != null)
        {
            string id = string.Format("DecorateMenu_RedDot_{0}", data.id);
            RedDotManager.Instance.MarkRedDotSeen(id);
            Debug.Log($"Red dot seen: {data.id}");
        }
        UIController.Instance.pnDecorateInfo.GetComponent<PnDecorateInfo>().ShowAtAnchorAbove(data, null);
    }

    public void CloseDecorateInfoOnMaskExit()
    {
        UIController.Instance.pnDecorateInfo.GetComponent<PnDecorateInfo>().ClosePanel();
    }

    /// <summary>
    /// Main redraw. It runs the red-dot transition check, updates the sprite, applies one of three
    /// state layouts and then refreshes the red dot.
    /// </summary>
    public void RefreshDisplayCore()
    {
        // Inactive cells are skipped, so a cell must be redrawn after it is shown again.
        if (!gameObject.activeInHierarchy) return;

        // Also skipped while the parent PnDecorate group is transparent, so a hidden menu does not
        // rebuild on every item change.
        PnDecorate checkPanel = GetComponentInParent<PnDecorate>();
        if (checkPanel != null)
        {
            CanvasGroup cg = checkPanel.GetComponent<CanvasGroup>();
            if (cg != null && cg.alpha <= 0)
            {
                return; // 父级不可见，直接跳过刷新
            }
        }

        // Runs before drawing, so a cell that has just unlocked triggers its dot in the same
        // refresh.
        redDotRefActions();

        Debug.Log(data.id.ToString());

        string newSpritePath = BuildDataTable.Find(data.id.ToString()).GetSpritePath();

        if (currentSpritePath != newSpritePath)
        {
            // SpritcePath发生变更，更新Sprite  

            if (!spriteCache.ContainsKey(newSpritePath))
            {
                // 如果缓存中没有Sprite，则加载新的Sprite  
                spriteCache[newSpritePath] = Resources.Load<Sprite>(newSpritePath);
            }

            img_decorate.sprite = spriteCache[newSpritePath];
            img_decorate.SetNativeSize();
            currentSpritePath = newSpritePath;
        }


        // Locked layout hides everything but the background. A record that is created but not
        // unlocked matches none of the branches and keeps whatever was drawn before.
        if (!data.is_unlock && !data.is_created)
        {
            img_bg.GetComponent<Image>().sprite = img_bg_lock;
            setCanvasGroup(btn_build.gameObject, false);
            setCanvasGroup(btn_lvup.gameObject, false);
            setCanvasGroup(btn_recycle.gameObject, false);
            setCanvasGroup(t_lv.gameObject, false);
            setCanvasGroup(img_lvup, false);
            setCanvasGroup(icon_isbuild, false);
            setCanvasGroup(small_bg, false);
            setCanvasGroup(btn_create.gameObject, false);
            setCanvasGroup(img_decorate.gameObject, false);
            setCanvasGroup(img_ground.gameObject, false);
            t_blueprint.SetActive(false);
            setCanvasGroup(t_isbuild.gameObject, false);
        }
        else if (data.is_unlock && !data.is_created)
        {
            img_bg.GetComponent<Image>().sprite = img_bg_blueprint;
            setCanvasGroup(btn_build.gameObject, false);
            setCanvasGroup(btn_lvup.gameObject, false);
            setCanvasGroup(btn_recycle.gameObject, false);
            setCanvasGroup(t_lv.gameObject, false);
            setCanvasGroup(img_lvup, false);
            setCanvasGroup(small_bg, false);
            setCanvasGroup(btn_create.gameObject, true);
            setCanvasGroup(img_decorate.gameObject, true);
            setCanvasGroup(img_ground.gameObject, true);
            // Blueprints are drawn as a black silhouette at 0.55 alpha; the created branch
            // restores white.
            img_decorate.color = new Color(0.0f, 0.0f, 0.0f, 0.55f);
            img_ground.color = new Color(0.0f, 0.0f, 0.0f, 0.55f);
            setCanvasGroup(icon_isbuild, false);
            t_blueprint.SetActive(true);
            setCanvasGroup(t_isbuild.gameObject, false);


            // The same check Update repeats each frame: create is clickable only when both the
            // materials and the tablet cost are covered.
            BuildDefinition dto = BuildDataTable.Find(data.id.ToString());
            bool itemsEnough = CheckItemsEnough(dto);
            bool tabletEnough = TownMng.Instance.CanMeetLimit("tablet", int.Parse(dto.GetTabletCost()), "tablet");
            btn_create.GetComponent<Button>().interactable =
                itemsEnough && tabletEnough;
            btn_create.GetComponent<Image>().sprite =
                (itemsEnough && tabletEnough) ? img_btn_create_interactable : img_btn_create_nonInteractable;
        }
        else if (data.is_unlock && data.is_created)
        {
            setCanvasGroup(btn_build.gameObject, true);
            t_blueprint.SetActive(false);
            setCanvasGroup(small_bg, true);
            setCanvasGroup(img_decorate.gameObject, true);
            setCanvasGroup(img_ground.gameObject, true);

            setCanvasGroup(btn_create.gameObject, false);

            if (data.is_build)
            {
                setCanvasGroup(icon_isbuild, true);
                img_bg.GetComponent<Image>().sprite = img_bg_isbuild;
                btn_build.GetComponent<Image>().sprite = img_bt_replace;


                // Restarting the blink with the cost visible gives it a full interval before the
                // first flip.
                timer = 0f;
                isConsumeActive = true;

                RefreshConsumeAlpha();
            }
            else
            {
                img_bg.GetComponent<Image>().sprite = img_bg_unbuild;
                btn_build.GetComponent<Image>().sprite = img_bt_build;
                setCanvasGroup(icon_isbuild, false);
                setCanvasGroup(t_isbuild.gameObject, false);

                setCanvasGroup(icon_consume, true);
                setCanvasGroup(t_consume.gameObject, true);
                t_consume.text = data.MaxLevel.ToString();

                // Red when the cost plus c_tablet would exceed now. For example, with MaxLevel 2
                // and c_tablet 5, a now of 6 gives 7 > 6 and red, while a now of 7 gives green.
                if (data.MaxLevel + MenuDataManager.Instance.pnDecorateData.c_tablet >
                    MenuDataManager.Instance.pnDecorateData.now)
                {
                    t_consume.color = new Color(1f, 0.33f, 0.33f, 1f); //红
                }
                else
                {
                    t_consume.color = new Color(0.5f, 0.93f, 0.36f, 1f); //绿
                }
            }


            t_lv.text = data.lv.ToString();



            //升级按钮
            setCanvasGroup(btn_lvup.gameObject, true);

            // Here the GetEntryTitle cost is compared with TownMng.CoinCount; the button is
            // disabled when that is short, the cap is reached, or the pipe requirements for the
            // current level fail.
            if (TownMng.Instance.CoinCount < int.Parse(data.GetEntryTitle(data.lv)) || data.lv >= int.Parse(data.GetMaxLevelLabel()) || !TownMng.Instance.ValidateRequirements(data.ReadPipeCounts(data.lv)))
            {

                btn_lvup.GetComponent<Button>().interactable = false;
            }
            else
            {

                btn_lvup.GetComponent<Button>().interactable = true;
            }


            setCanvasGroup(btn_recycle.gameObject, true);
            setCanvasGroup(t_lv.gameObject, true);
            setCanvasGroup(img_lvup, true);
            img_decorate.color = new Color(1f, 1f, 1f, 1f);
            img_ground.color = new Color(1f, 1f, 1f, 1f);
        }

        // Catches cells whose registration in Start found no data or no RedDotManager yet.
        if (!IsListenerRegistered)
        {
            RegisterRedDotListeners();
        }
        RefreshRedDotVisuals();
    }

    /// <summary>
    /// Fires the cell's red dot once, on the refresh where is_unlock first reads true, and only if
    /// the manager has not already triggered it.
    /// </summary>
    private void redDotRefActions()
    {
        if (data != null && data.is_unlock && !wasUnlockedBefore)
        {
            if (RedDotManager.Instance != null)
            {
                string redDotId = string.Format("DecorateMenu_RedDot_{0}", data.id);

                RedDotData redDotData = RedDotManager.Instance.redDotDataList.Find(item => item.id == redDotId);
                if (redDotData == null || !redDotData.hasTriggered)
                {
                    RedDotManager.Instance.TriggerRedDot(redDotId);
                    Debug.Log("Debug TriggerRedDot" + data.id);
                }
            }
        }
        wasUnlockedBefore = data.is_unlock;
    }

    /// <summary>
    /// Removes the static and TownMng subscriptions, because a static event would otherwise keep
    /// calling into this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        RedDotManager.OnRedDotChanged -= OnRedDotChanged;
        if (onDataChangedHandler != null && TownMng.Instance != null)
        {
            TownMng.Instance.OnItemChanged -= onDataChangedHandler;
        }

        if (RedDotManager.Instance != null)
        {
            RedDotManager.Instance.UnregisterDecorateBar(this);
        }
        uiGroupCache.Clear();
    }

    // 封装 显示和隐藏，这样就不用逻辑处理的时候去控制，解决Canvas 和 CanvasGroup动态控制问题

    private void setCanvasGroup(GameObject go, bool show)
    {
        // Hides with alpha 0 and turns off input and raycasts, while the object stays active and
        // keeps its layout. A CanvasGroup is added if the object has none.
        if (go == null) return;

        // 1. 安全获取或缓存CanvasGroup
        if (!uiGroupCache.TryGetValue(go, out var canvasGroup))
        {
            canvasGroup = go.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = go.AddComponent<CanvasGroup>(); // 自动补全组件
            }
            uiGroupCache[go] = canvasGroup;
        }

        // 2. 设置状态（但保留原有渲染）
        canvasGroup.alpha = show ? 1 : 0;
        canvasGroup.interactable = show;
        canvasGroup.blocksRaycasts = show;
    }

    /// <summary>
    /// Wires clicks and InfoMouseEvent hover events for each button and the mask. It then
    /// subscribes to item changes and tries the red-dot registration.
    /// </summary>
    void Start()
    {
        btn_build.onClick.AddListener(OnBuild);
        btn_build.GetComponent<InfoMouseEvent>().OnEnterChanged += OpenBuildTip;
        btn_build.GetComponent<InfoMouseEvent>().OnExitChanged += CloseGeneralInfoOnExit;

        btn_lvup.onClick.AddListener(TryUpgradeFromPanel);
        btn_lvup.GetComponent<InfoMouseEvent>().OnEnterChanged += OpenLevelUpInfo;
        btn_lvup.GetComponent<InfoMouseEvent>().OnExitChanged += CloseLevelUpInfo;

        btn_recycle.onClick.AddListener(PlaceDecorateFromDetail);
        btn_recycle.GetComponent<InfoMouseEvent>().OnEnterChanged += OpenRecycleTip;
        btn_recycle.GetComponent<InfoMouseEvent>().OnExitChanged += CloseGeneralPanelOnRecycleExit;

        mask.GetComponent<InfoMouseEvent>().OnEnterChanged += OpenDecorateInfoOnMaskEnter;
        mask.GetComponent<InfoMouseEvent>().OnExitChanged += CloseDecorateInfoOnMaskExit;

        btn_create.onClick.AddListener(TryCreateDecorateFromTip);
        btn_create.GetComponent<InfoMouseEvent>().OnEnterChanged += OpenDecorateInfoOnCreateEnter;
        btn_create.GetComponent<InfoMouseEvent>().OnExitChanged += CloseDecorateInfoOnCreateExit;
        onDataChangedHandler = OnDataChanged;
        TownMng.Instance.OnItemChanged += onDataChangedHandler;

        // Does nothing if data or RedDotManager is missing at this point; RefreshDisplayCore
        // retries it later.
        RegisterRedDotListeners();
    }

    /// <summary>
    /// Materials and counts are parallel '|'-separated lists. With "101|102" and "2|5", it needs at
    /// least 2 of item 101 and 5 of item 102 in inventoryDataDict. A missing entry fails the check,
    /// and non-numeric counts make int.Parse throw.
    /// </summary>
    private bool CheckItemsEnough(BuildDefinition decorateData)
    {
        // 没有素材要求就直接放行
        if (string.IsNullOrEmpty(decorateData.GetMaterials()) ||
            string.IsNullOrEmpty(decorateData.GetMaterialCounts()))
            return true;

        string[] materialParts = decorateData.GetMaterials().Split('|');
        string[] amountParts = decorateData.GetMaterialCounts().Split('|');

        // 基础防御：参数量不同直接判为不足
        if (materialParts.Length != amountParts.Length)
        {
            // A length mismatch is logged with the cell's own id and treated as a shortage.
            Debug.LogError($"装饰 {data.id} 的素材ID与数量数组长度不一致");
            return false;
        }

        // 逐条校验库存
        for (int i = 0; i < materialParts.Length; i++)
        {
            string itemId = materialParts[i].Trim();
            int needCnt = int.Parse(amountParts[i].Trim());

            if (!MenuDataManager.Instance.inventoryDataDict.ContainsKey(itemId) ||
                MenuDataManager.Instance.inventoryDataDict[itemId] < needCnt)
            {
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// Subtracts each listed count and removes entries that reach zero or below. Items missing from
    /// the dictionary are skipped, and it relies on CheckItemsEnough having already passed.
    /// </summary>
    private void DeductMaterials(BuildDefinition decorateData)
    {
        if (string.IsNullOrEmpty(decorateData.GetMaterials()) || string.IsNullOrEmpty(decorateData.GetMaterialCounts()))
            return;

        string[] materialParts = decorateData.GetMaterials().Split('|');
        string[] amountParts = decorateData.GetMaterialCounts().Split('|');

        for (int i = 0; i < materialParts.Length; i++)
        {
            string itemId = materialParts[i].Trim();
            int deduct = int.Parse(amountParts[i].Trim());

            if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(itemId))
            {
                MenuDataManager.Instance.inventoryDataDict[itemId] -= deduct;

                if (MenuDataManager.Instance.inventoryDataDict[itemId] <= 0)
                {
                    MenuDataManager.Instance.inventoryDataDict.Remove(itemId);
                }
            }
        }

        // The inventory panel is refreshed only when it and its component exist.
        UIController.Instance.pnInventory?.GetComponent<PnInventory>()?.RefreshPanelState();
    }

    public void CloseDecorateInfoOnCreateExit()
    {
        UIController.Instance.pnDecorateInfo.GetComponent<PnDecorateInfo>().ClosePanel();
    }
    public void OpenDecorateInfoOnCreateEnter()
    {
        UIController.Instance.pnDecorateInfo.GetComponent<PnDecorateInfo>().ShowAtAnchorAbove(data, null);
    }

    /// <summary>
    /// btn_create handler: re-checks both costs, spends materials and tablets, then marks the
    /// blueprint as created and redraws the menu.
    /// </summary>
    public void TryCreateDecorateFromTip()
    {
        BuildDefinition dto = BuildDataTable.Find(data.id.ToString());
        // 本地执行素材校验
        bool itemsEnough = CheckItemsEnough(dto);

        // 继续执行资源数量校验
        bool tabletEnough = TownMng.Instance.CanMeetLimit("tablet", int.Parse(dto.GetTabletCost()), "tablet");

        if (itemsEnough && tabletEnough)
        {
            DeductMaterials(dto);
            // 扣除资源数量
            TownMng.Instance.TrySpendCurrency("tablet", int.Parse(dto.GetTabletCost()), "tablet");
            // Set before the redraw so RefreshDisplayCore takes the created branch.
            data.is_created = true;

            RefreshDisplayCore();

            UIController.Instance.pnDecorateInfo.GetComponent<PnDecorateInfo>().ClosePanel();
            // Every bar of the panel is redrawn, since spending may change other cells' create
            // buttons.
            UIController.Instance.pnDecorate.GetComponent<PnDecorate>().RefreshBars();

            SteamAchievementMng.Instance.ReportUnlockedDecorations();
            UIController.Instance.ShowSimplePanel(MainController.Instance.i18N_Controller.GetLanguage_CommonStr(CommonStr.register_blueprint_success, null), UIController.tiptexttype.NORMAL, null, 0f);
            CloseDecorateInfoOnCreateExit();
        }
        else
        {
            // 分情况提示
            if (!itemsEnough)
            {
                UIController.Instance.ShowSimplePanel(MainController.Instance.i18N_Controller.GetLanguage_CommonStr(CommonStr.repair_not_enough, null), UIController.tiptexttype.WARNING, null, 0f);

            }
            else if (!tabletEnough)
            {
                UIController.Instance.ShowSimplePanel(MainController.Instance.i18N_Controller.GetLanguage_CommonStr(CommonStr.tablets_no_enough, null), UIController.tiptexttype.WARNING, null, 0f);

            }
        }
    }

    /// <summary>
    /// The event is static and shared by all cells, so each cell reacts only to its own id.
    /// </summary>
    private void OnRedDotChanged(string id)
    {
        if (data != null && id == string.Format("DecorateMenu_RedDot_{0}", data.id))
        {
            RefreshRedDotVisuals();
        }
    }

    /// <summary>
    /// The create button is re-evaluated every frame because stock can change without this cell
    /// being redrawn. The blink runs only for created, unlocked, placed items.
    /// </summary>
    void Update()
    {
        // 1. 安全性校验
        if (parentCanvasGroup != null && parentCanvasGroup.alpha <= 0) return;

        // 装饰物格子整体都不可见就不生成
        if (data == null) return;

        // 未解锁时，实时检测解锁条件变化
        if (data.is_unlock && !data.is_created)
        {
            bool itemsEnough = CheckItemsEnough(BuildDataTable.Find(data.id.ToString()));
            bool tabletEnough = TownMng.Instance.CanMeetLimit("tablet", int.Parse(BuildDataTable.Find(data.id.ToString()).GetTabletCost()), "tablet");
            btn_create.GetComponent<Button>().interactable =
                itemsEnough && tabletEnough;
            btn_create.GetComponent<Image>().sprite =
                (itemsEnough && tabletEnough) ? img_btn_create_interactable : img_btn_create_nonInteractable;
        }

        // 固定间隔刷新消耗提示（无论是否选择都持续更新）
        if (data.is_build && data.is_created && data.is_unlock)
        {
            timer += Time.deltaTime;
            if (timer >= interval)
            {
                timer = 0f;
                isConsumeActive = !isConsumeActive;
                RefreshConsumeAlpha();
            }
        }

    }

    /// <summary>
    /// Handler for TownMng.OnItemChanged; any item change causes a full redraw.
    /// </summary>
    private void OnDataChanged()
    {
        RefreshDisplayCore();
    }

    /// <summary>
    /// One-time registration of the dot under the parent key shown, plus the bar and event.
    /// wasUnlockedBefore is set here so only a later unlock triggers a dot through
    /// redDotRefActions.
    /// </summary>
    private void RegisterRedDotListeners()
    {
        if (!IsListenerRegistered && RedDotManager.Instance != null && data != null)
        {
            string id = string.Format("DecorateMenu_RedDot_{0}", data.id);
            RedDotManager.Instance.RegisterRedDot(id, "带装饰");
            RedDotManager.Instance.RegisterDecorateBar(this);

            RedDotManager.OnRedDotChanged += OnRedDotChanged;
            IsListenerRegistered = true;

            wasUnlockedBefore = data.is_unlock;
            RefreshRedDotVisuals();
        }
    }

    /// <summary>
    /// The dot shows only when the item is unlocked and the manager reports it as active.
    /// </summary>
    private void RefreshRedDotVisuals()
    {
        if (RedDotManager.Instance != null && this.data != null)
        {
            // 生成当前红点ID并更新显示状态

            string id = string.Format("DecorateMenu_RedDot_{0}", this.data.id);

            bool hasRedDot = this.data.is_unlock && RedDotManager.Instance.IsRedDotActive(id);

            if (red_point != null)
            {
                setCanvasGroup(red_point, hasRedDot);
            }
        }
    }

    /// <summary>
    /// btn_recycle handler: for the decoration with id 20038 it refuses while bar_data.residents
    /// has entries. Otherwise it closes the default panel, redraws and asks buildController to
    /// recycle by id.
    /// </summary>
    public void PlaceDecorateFromDetail()
    {
        if (data.id == 20038 && MenuDataManager.Instance.bar_data.residents.Count > 0)
        {
            UIController.Instance.ShowSimplePanel(MainController.Instance.i18N_Controller.Translate(CommonStr.clean_board_has_board, null), UIController.tiptexttype.WARNING, null, 0f);
            return;
        }
        UIController.Instance.pnDecorateDefault.GetComponent<PnDecorateDefault>().ClosePanel();
        RefreshDisplayCore();
        MainController.Instance.buildController.RecycleDecorate(data.id.ToString());
        UIController.Instance.ShowSimplePanel(MainController.Instance.i18N_Controller.GetLanguage_CommonStr(CommonStr.building_start_build, null), UIController.tiptexttype.NORMAL, null, 0f);
    }

    /// <summary>
    /// Hover handler for btn_lvup: at the cap it shows the max-level hint at the button, otherwise
    /// the level-up panel for this record.
    /// </summary>
    public void OpenLevelUpInfo()
    {
        if (data.lv >= int.Parse(data.GetMaxLevelLabel()))
        {
            UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.GetLanguage_CommonStr(CommonStr.building_upgrate_fail_has_max, null), I18N.c_language, btn_lvup.transform.position);
            return;
        }
        UIController.Instance.pnDecorateLvupInfo.GetComponent<PnDecorateLvupInfo>().Show(data, null);
    }
}
