/*
 * Runs a scripted, step-by-step tutorial around the altar as a scene singleton. GoToStep picks the
 * configured TutorialStepData for a step, gates UI and grants rewards through RunWhenStartStep,
 * saves progress, and then ShowDialogue plays the step's lines on timers. The last line either
 * advances the step itself through AdvanceStep or repeats in WaitForEventTimeout until an
 * InvokeEvent handler moves the step on. One frame after Awake, LoadSaveData resumes from the
 * saved step, index and stage, or CheckTutorialResult decides whether to start fresh. The
 * isSaveLoaded flag and the two coroutine handles are shared state that each transition reads or
 * cancels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    // 单例实例
    public static TutorialManager Instance { get; private set; }

    // 引导步骤数据
    [Header("引导步骤配置")]
    public TutorialStepData[] tutorialSteps;

    // 祭坛对话面板引用
    [Header("祭坛对话引用")]
    public PnAltarTalk altarTalkPanel;

    // 引导状态
    [Header("引导状态")]
    public TutorialStep currentStep;
    /// <summary>
    /// While true, WaitForEventTimeout keeps repeating the last line. FinishTutorial and
    /// ResetTutorialProgress clear it, and StartTutorial or a loaded save sets it.
    /// </summary>
    public bool isTutorialActive = false;
    /// <summary>
    /// Saved as isBasicTutorialCompleted by SaveTutorialProgress. It is set by FinishTutorial, by a
    /// loaded save, or by CheckTutorialResult when the save manager reports the basic tutorial
    /// done.
    /// </summary>
    public bool isTutorialCompleted = false;

    // 是否已加载过存档，防止重复应用
    private bool isSaveLoaded = false;
    
    // 当前步骤的对话索引
    private int currentDialogueIndex = 0;

    // 自动播放对话协程
    private Coroutine autoDialogueCoroutine;

    //对话计时器
    private Coroutine dialogueTimerCoroutine;

    //祭坛魔法阵特效
    private GameObject fx_empty_room_arrow_ins;

    //对话设置
    [Header("对话设置")]
    public float defaultDialogueTime = 8.0f; // 默认对话显示时间
    /// <summary>
    /// Both defaults apply per line when the step's dialogueTimes or dialogueDelays array is null
    /// or too short to reach the current index.
    /// </summary>
    public float defaultDialogueDelay = 0.5f; // 默认对话间隔延迟时间
    /// <summary>
    /// Fallback gap between repeats in WaitForEventTimeout when the config gives no delay or one of
    /// 0.1 s or less.
    /// </summary>
    public float repeatInterval = 10.0f; // 重复提示间隔时间

    // 测试面板用的事件名
    public const string EVENT_TUTORIAL_START = "TutorialStart";
    public const string EVENT_STONE_BUTTON_SHOW = "StoneButtonShow";
    public const string EVENT_STONE_CLICKED = "StoneClicked";
    public const string EVENT_PRIZE_ARRIVED = "PrizeArrived";
    public const string EVENT_TUTORIAL_COMPLETE = "TutorialComplete";

    // 事件处理函数
    private Dictionary<string, System.Action> eventHandlers = new Dictionary<string, System.Action>();

    // 辅助方法 - 激活英雄相关按钮
    private void ActivateHeroButtons()
    {
        // The altar-button helpers look up PnAltarDefault on UIController's pnAltar on each call.
        // They skip quietly when the panel, the component or the button is missing, and they only
        // toggle active state.
        if (UIController.Instance.pnAltar != null)
        {
            PnAltarDefault pnAltarDefault = UIController.Instance.pnAltar.GetComponent<PnAltarDefault>();
            if (pnAltarDefault != null && pnAltarDefault.HeroJoin_Button != null)
            {
                pnAltarDefault.HeroJoin_Button.SetActive(true);
            }
        }
    }

    // 辅助方法 - 激活粮食购买相关按钮
    private void ActivateFoodButton()
    {
        // Toggles HeroSettle_Button. DeactivateNoNeedButtons never hides it, yet most steps call
        // this right after that bundle.
        if (UIController.Instance.pnAltar != null)
        {
            PnAltarDefault pnAltarDefault = UIController.Instance.pnAltar.GetComponent<PnAltarDefault>();
            if (pnAltarDefault != null && pnAltarDefault.HeroSettle_Button != null)
            {
                pnAltarDefault.HeroSettle_Button.SetActive(true);
            }
        }
    }

    // 辅助方法 - 禁用升级和英雄按钮
    private void DeactivateLevelUpAndHeroButtons()
    {
        if (UIController.Instance.pnAltar != null)
        {
            PnAltarDefault pnAltarDefault = UIController.Instance.pnAltar.GetComponent<PnAltarDefault>();
            // Only LevelUp_Button and HeroJoin_Button are hidden here. The activating counterpart
            // below enables those two plus HeroSettle_Button.
            if (pnAltarDefault != null)
            {
                if (pnAltarDefault.LevelUp_Button != null)
                {
                    pnAltarDefault.LevelUp_Button.SetActive(false);
                }

                if (pnAltarDefault.HeroJoin_Button != null)
                {
                    pnAltarDefault.HeroJoin_Button.SetActive(false);
                }
            }
        }
    }

    // 辅助方法 - 激活升级和英雄按钮
    private void ActivateLevelUpAndHeroButtons()
    {
        if (UIController.Instance.pnAltar != null)
        {
            PnAltarDefault pnAltarDefault = UIController.Instance.pnAltar.GetComponent<PnAltarDefault>();
            if (pnAltarDefault != null)
            {
                if (pnAltarDefault.LevelUp_Button != null)
                {
                    pnAltarDefault.LevelUp_Button.SetActive(true);
                }

                if (pnAltarDefault.HeroJoin_Button != null)
                {
                    pnAltarDefault.HeroJoin_Button.SetActive(true);
                }

                if (pnAltarDefault.HeroSettle_Button != null)
                {
                    pnAltarDefault.HeroSettle_Button.SetActive(true);
                }
            }
        }
    }

    // 辅助方法 - 禁用英雄信息面板按钮
    private void DeactivateHeroInfoButtons()
    {
        if (UIController.Instance.pnHeroInfo != null)
        {
            PnHeroInfo pnHeroInfo = UIController.Instance.pnHeroInfo.GetComponent<PnHeroInfo>();
            // Requires pnHeroInfo to carry a PnHeroInfo component with all three buttons assigned,
            // since only the panel object itself is null-checked.
            pnHeroInfo.btn_rename.gameObject.SetActive(false);
            pnHeroInfo.btn_bury.gameObject.SetActive(false);
            pnHeroInfo.btn_kickout.gameObject.SetActive(false);
        }
    }

    // 辅助方法 - 激活英雄信息面板按钮
    private void ActivateHeroInfoButtons()
    {
        if (UIController.Instance.pnHeroInfo != null)
        {
            PnHeroInfo pnHeroInfo = UIController.Instance.pnHeroInfo.GetComponent<PnHeroInfo>();
            // Mirror of DeactivateHeroInfoButtons, with the same requirement on the component and
            // its three buttons.
            pnHeroInfo.btn_rename.gameObject.SetActive(true);
            pnHeroInfo.btn_bury.gameObject.SetActive(true);
            pnHeroInfo.btn_kickout.gameObject.SetActive(true);
        }
    }

    // 辅助方法 - 禁用顶部UI
    private void DeactivateTopUI()
    {
        if (UIController.Instance.uISceneTop != null)
        {
            // Hides the whole top bar object rather than single controls; ActivateTopUI shows it
            // again.
            UIController.Instance.uISceneTop.gameObject.SetActive(false);
        }
    }

    // 辅助方法 - 激活顶部UI
    private void ActivateTopUI()
    {
        if (UIController.Instance.uISceneTop != null)
        {
            UIController.Instance.uISceneTop.gameObject.SetActive(true);
        }
    }

    // 辅助方法 - 只启用怪物标签和设置标签
    private void LimitMainMenuToMonsterAndSettingTabs()
    {
        if (UIController.Instance.uIMainMenu != null)
        {
            UIMainMenu mainMenu = UIController.Instance.uIMainMenu.GetComponent<UIMainMenu>();
            // Nothing changes if monsterTab is unassigned, even when the other tabs exist.
            // Otherwise the monster and setting tabs are shown and the codex, stats and decorate
            // tabs are hidden.
            if (mainMenu != null && mainMenu.monsterTab != null)
            {
                mainMenu.monsterTab.gameObject.SetActive(true);

                if (mainMenu.CodexTab != null)
                {
                    mainMenu.CodexTab.gameObject.SetActive(false);
                }

                if (mainMenu.statsTab != null)
                {
                    mainMenu.statsTab.gameObject.SetActive(false);
                }

                if (mainMenu.decorateTab != null)
                {
                    mainMenu.decorateTab.gameObject.SetActive(false);
                }

                if (mainMenu.settingTab != null)
                {
                    mainMenu.settingTab.gameObject.SetActive(true);
                }
            }
        }
    }

    // 辅助方法 - 限制主菜单只显示设置标签
    private void LimitMainMenuToBasicTabs()
    {
        if (UIController.Instance.uIMainMenu != null)
        {
            UIMainMenu mainMenu = UIController.Instance.uIMainMenu.GetComponent<UIMainMenu>();
            if (mainMenu != null)
            {
                // Covers the same five tabs as LimitMainMenuToMonsterAndSettingTabs but also hides
                // the monster tab, leaving only settings. Each tab is checked on its own here.
                if (mainMenu.monsterTab != null)
                {
                    mainMenu.monsterTab.gameObject.SetActive(false);
                }

                if (mainMenu.CodexTab != null)
                {
                    mainMenu.CodexTab.gameObject.SetActive(false);
                }

                if (mainMenu.statsTab != null)
                {
                    mainMenu.statsTab.gameObject.SetActive(false);
                }

                if (mainMenu.decorateTab != null)
                {
                    mainMenu.decorateTab.gameObject.SetActive(false);
                }

                if (mainMenu.settingTab != null)
                {
                    mainMenu.settingTab.gameObject.SetActive(true);
                }
            }
        }
    }

    // 辅助方法 - 激活主菜单所有标签
    private void ActivateAllMainMenuTabs()
    {
        if (UIController.Instance.uIMainMenu != null)
        {
            UIMainMenu mainMenu = UIController.Instance.uIMainMenu.GetComponent<UIMainMenu>();
            if (mainMenu != null)
            {
                // Shows all five tabs. It is reached only through ActivateAllButtons, at
                // FinalWords, ExtraTutorialCompleted and Completed.
                if (mainMenu.monsterTab != null)
                {
                    mainMenu.monsterTab.gameObject.SetActive(true);
                }

                if (mainMenu.CodexTab != null)
                {
                    mainMenu.CodexTab.gameObject.SetActive(true);
                }

                if (mainMenu.settingTab != null)
                {
                    mainMenu.settingTab.gameObject.SetActive(true);
                }

                if (mainMenu.statsTab != null)
                {
                    mainMenu.statsTab.gameObject.SetActive(true);
                }

                if (mainMenu.decorateTab != null)
                {
                    mainMenu.decorateTab.gameObject.SetActive(true);
                }
            }
        }
    }

    // 辅助方法 - 隐藏所有建造面板
    private void HideAllBuildingPanels()
    {
        if (UIController.Instance.pnBuild != null)
        {
        }
    }

    // 辅助方法 - 锁定玩家自动生成怪物
    private void LockPlayerAutoSpawn()
    {
        // The live spawn setting and the tutorial_ban_auto_spawn flag change together, and
        // unlocking resets both. A step that calls UnlockPlayerAutoSpawn after
        // DeactivateNoNeedButtons therefore ends with spawning on.
        if (TownMng.Instance != null)
        {
            // 禁用自动生成
            TownMng.Instance.SetAutoSpawnActive(false);
            Debug.Log("教程系统：禁用玩家自动生成怪物");

            // 设置教程标志位，防止其他地方重新开启自动生成
            TownMng.Instance.tutorial_ban_auto_spawn = true;
        }
    }

    // 辅助方法 - 解锁玩家自动生成怪物
    private void UnlockPlayerAutoSpawn()
    {
        if (TownMng.Instance != null)
        {
            // 恢复自动生成
            TownMng.Instance.SetAutoSpawnActive(true);
            Debug.Log("教程系统：恢复玩家自动生成怪物");

            // 清除教程标志位
            TownMng.Instance.tutorial_ban_auto_spawn = false;
        }
    }

    // 辅助方法 - 禁用引导中不需要的按钮
    private void DeactivateNoNeedButtons()
    {
        // Each step case in RunWhenStartStep and RunWhenLastDialogue calls this first and then
        // re-enables what it needs. Running it after those activators would undo them.
        DeactivateLevelUpAndHeroButtons();
        LimitMainMenuToBasicTabs();
        LockPlayerAutoSpawn();
        DeactivateTopUI();
        DeactivateHeroInfoButtons();
    }

    // 辅助方法 - 恢复所有按钮
    private void ActivateAllButtons()
    {
        // Inverse of DeactivateNoNeedButtons, and it also enables HeroSettle_Button through
        // ActivateLevelUpAndHeroButtons. Called at FinalWords, ExtraTutorialCompleted and
        // Completed.
        ActivateLevelUpAndHeroButtons();
        ActivateAllMainMenuTabs();
        UnlockPlayerAutoSpawn();
        ActivateTopUI();
        ActivateHeroInfoButtons();
    }

    // 辅助方法 - 隐藏引导期间不用的界面
    private void DeactivateTutorialTab()
    {
        // Called from StartTutorial before the first step. WelcomeIntro applies the same gating
        // again in RunWhenStartStep.
        DeactivateNoNeedButtons();
        LockPlayerAutoSpawn();
        Debug.Log("教程系统：已隐藏引导期间不需要的界面");
    }

    // 辅助方法 - 在指定房间生成生物
    private void SpawnItemAtAltar(string monsterId, int spawnNum, Vector3 offset)
    {
        // The offset is added to the altar's world position, so callers pass altar-relative
        // coordinates. For example, (-5, 5, -0.1) places items 5 units left of and 5 above the
        // altar, 0.1 lower on z.
        if (TownMng.Instance != null && TownMng.Instance.altar != null)
        {
            Vector3 spawnPosition = TownMng.Instance.altar.transform.position + offset;
            TownMng.Instance.SpawnItem(monsterId, spawnNum, spawnPosition, "无", "无");
            Debug.Log($"生成生物 {monsterId} {spawnNum}个，位置: {spawnPosition}");
        }
        else
        {
            Debug.LogError("教程系统：无法生成生物，TownMng.Instance 或 altar 为空");
        }
    }

    // 辅助方法 - 给玩家加粮食
    private void AddFoodToTown(int amount)
    {
        // Returns at once because the food arrives over later frames, so code after this call
        // cannot assume the items exist yet.
        StartCoroutine(AddFoodCoroutine(amount));
    }

    // 分批次加粮食的协程方法
    private IEnumerator AddFoodCoroutine(int totalAmount)
    {
        // Clamps to at least one item, so zero or negative amounts still spawn a single item in
        // one batch.
        totalAmount = Mathf.Max(1, totalAmount);

        // 计算需要的批次数
        int batches = Mathf.CeilToInt(totalAmount / 100.0f);
        // The batch count is ceil(total / 100): 400 gives 4 batches of 100, 250 gives 3 (100, 100,
        // 50) and 1000 gives 10. remaining shrinks each pass, so the last batch takes only the
        // leftover.
        int remaining = totalAmount;

        for (int i = 0; i < batches; i++)
        {
            // 每次最多生成100个，避免粒子过多
            int spawnAmount = Mathf.Min(100, remaining);
            remaining -= spawnAmount;

            // 随机一个偏移：x为-100~100，y为5~20
            Vector3 fx_spawn_offset = new Vector3(Random.Range(-100f, 100f), Random.Range(5f,20f), -0.1f);
            // The same random offset goes to the spawn effect and the food spawn, so a batch's
            // items appear where its effect plays. If FXController, TownMng or the altar is
            // missing, the batch spawns nothing but is still counted.
            if (FXController.Instance != null && TownMng.Instance != null &&
                TownMng.Instance.altar != null)
            {
                FXController.Instance.SpawnWithOffset(FXController.Instance.fx_monster_born, TownMng.Instance.altar.transform,
                    fx_spawn_offset);
                SpawnItemAtAltar(UIMainMenu.FoodItemId, spawnAmount, fx_spawn_offset);
            }

            // 最后一批不需要等待
            if (i < batches - 1)
            {
                // Batches are 0.05 s apart, with no wait after the last. 400 food therefore has
                // three gaps, about 0.15 s after the first batch.
                yield return new WaitForSeconds(0.05f);
            }
        }

        Debug.Log($"教程系统：生成了 {totalAmount} 个食物，分 {batches} 批次完成");
    }

    //开始

    private void Awake()
    {
        // 确保单例
        if (Instance == null)
        {
            // The first instance becomes the singleton. A later one destroys its whole GameObject
            // and returns before registering handlers or starting the delayed load.
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // 初始化事件处理函数
        InitializeEventHandlers();

        // The load waits one frame, so objects created with the scene have finished Awake and
        // Start before MainController, UIController and TownMng are read.
        StartCoroutine(DelayInitializeTutorialStep());
    }

    private IEnumerator DelayInitializeTutorialStep()
    {
        // 等待一帧
        yield return null;

        // With no step data configured, the manager stays idle: no save is loaded and no tutorial
        // starts.
        if (tutorialSteps == null || tutorialSteps.Length == 0)
        {
            Debug.LogWarning("教程：未配置步骤数据");
            yield break;
        }

        // 加载存档
        LoadSaveData();
    }

    /// <summary>
    /// Maps TutorialEvent names to handlers. Dictionary.Add throws on a repeated key, so each name
    /// must be distinct and this must run once, which Awake ensures.
    /// </summary>
    private void InitializeEventHandlers()
    {
        // 欢迎介绍完成事件
        eventHandlers.Add(TutorialEvent.WelcomeIntroCompleted, OnWelcomeIntroCompleted);

        // 建造完成事件
        eventHandlers.Add(TutorialEvent.OnBuildingCompleted1, OnBuildingCompleted1);
        // All three building events lead to handlers that advance from the same
        // OnBuildingCompleted step. Whichever arrives first moves the step on, and the others then
        // find a different step and do nothing.
        eventHandlers.Add(TutorialEvent.OnBuildingCompleted2, OnBuildingCompleted2);
        eventHandlers.Add(TutorialEvent.OnBuildingCompleted3, OnBuildingCompleted3);

        // 祭坛收获事件
        eventHandlers.Add(TutorialEvent.OnHarvest, OnHarvest);

        // 生物召唤事件
        eventHandlers.Add(TutorialEvent.OnMonsterSummoned, OnMonsterSummoned);

        // 召唤boss
        eventHandlers.Add(TutorialEvent.OnBossSummoned, OnBossSummoned);
        // 击杀boss
        eventHandlers.Add(TutorialEvent.OnBossKilled, OnBossKilled);

        // 祭坛升级事件
        eventHandlers.Add(TutorialEvent.OnUpgraded, OnUpgraded);

        // 英雄加入事件
        eventHandlers.Add(TutorialEvent.OnHeroJoined, OnHeroJoined);

        // 献祭相关事件
        eventHandlers.Add(TutorialEvent.OnDecomposeButton1, OnSacrificeHint);
        // The decompose-button event only logs. The bulk decompose event is the one that moves
        // SacrificeStart to GetEgg.
        eventHandlers.Add(TutorialEvent.OnBulkMonsterDecomposed, OnSacrificeCompleted);

        // 走向蛋事件
        eventHandlers.Add(TutorialEvent.OnApproachEgg, OnEggObtained);

        // 蛋孵化完毕事件
        eventHandlers.Add(TutorialEvent.OnHatchSpawned, OnHatchSpawned);
    }

    /// <summary>
    /// Unknown names are ignored. Each handler checks currentStep itself, so an event sent at the
    /// wrong time is a no-op rather than an error.
    /// </summary>
    public void InvokeEvent(string eventName)
    {
        if (eventHandlers.ContainsKey(eventName))
        {
            eventHandlers[eventName]?.Invoke();
        }
    }

    /// <summary>
    /// 触发击杀boss的提示事件
    /// </summary>
    public void NotifyBossFightEnded()
    {
        // Forwards only in the two boss steps. OnBossKilled acts only in BossFightTip, so during
        // SummonAndKillBoss this call changes nothing.
        if (currentStep == TutorialStep.SummonAndKillBoss || currentStep == TutorialStep.BossFightTip)
        {
            Debug.Log("教程：触发击杀boss事件");
            InvokeEvent(TutorialEvent.OnBossKilled);
        }
    }

    /// <summary>
    /// 引导流程开始
    /// </summary>
    public void StartTutorial()
    {
        // Assumes UIController's pnSetting, TownMng and its altar all exist, as nothing here is
        // null-checked. The two setting toggles stay locked until FinishTutorial or the
        // ExtraTutorialCompleted step unlocks them.
        isTutorialActive = true;
        
        UIController.Instance.pnSetting.GetComponent<PnSetting>().toggleDevSupportAltarSkin.interactable = false;
        UIController.Instance.pnSetting.GetComponent<PnSetting>().toggleAltarHint.interactable = false;
        
        // 祭坛待机
        TownMng.Instance.altar.GetComponent<AltarController>().SetState("默认");

        // 隐藏引导期间不用的界面
        DeactivateTutorialTab();
        
        // 开始引导
        GoToStep(TutorialStep.WelcomeIntro);
    }

    // 进入下一步骤
    public void AdvanceStep()
    {
        // 确定下一个步骤
        TutorialStep nextStep;
        // Steps follow a fixed chain from WelcomeIntro to FinalWords and then Completed, and
        // HatchEnd leads to ExtraTutorialCompleted. Any unlisted step, NotStarted included, falls
        // to Completed.
        switch (currentStep)
        {
            case TutorialStep.WelcomeIntro:
                nextStep = TutorialStep.OnBuildingCompleted;
                break;
            case TutorialStep.OnBuildingCompleted:
                nextStep = TutorialStep.MonsterIntro;
                break;
            case TutorialStep.MonsterIntro:
                nextStep = TutorialStep.CollectTax;
                break;
            case TutorialStep.CollectTax:
                nextStep = TutorialStep.SummonMonster;
                break;
            case TutorialStep.SummonMonster:
                // OnBossSummoned also reaches BossFightTip from this step, directly through
                // GoToStep.
                nextStep = TutorialStep.SummonAndKillBoss;
                break;
            case TutorialStep.SummonAndKillBoss:
                nextStep = TutorialStep.BossFightTip;
                break;
            case TutorialStep.BossFightTip:
                nextStep = TutorialStep.UpgradeHouse;
                break;
            case TutorialStep.UpgradeHouse:
                nextStep = TutorialStep.RecruitHero;
                break;
            case TutorialStep.RecruitHero:
                nextStep = TutorialStep.FinalWords;
                break;
            case TutorialStep.FinalWords:
                nextStep = TutorialStep.Completed;
                break;
            case TutorialStep.SacrificeStart:
            case TutorialStep.GetEgg:
            case TutorialStep.Hatch:
                return; //特殊情况，引导切换完全交给对应的事件了，无法自动前进

            case TutorialStep.HatchEnd:
                nextStep = TutorialStep.ExtraTutorialCompleted;
                break;
            case TutorialStep.ExtraTutorialCompleted:
                nextStep = TutorialStep.Completed;
                break;
            default:
                nextStep = TutorialStep.Completed;
                break;
        }

        GoToStep(nextStep);
    }
    
    /// <summary>
    /// 开始新的引导步骤
    /// </summary>
    /// <param name="step">引导步骤</param>
    public void GoToStep(TutorialStep step)
    {
        // 清除之前的对话计时器协程
        StopAllTutorialCoroutines();
        
        // Stopping coroutines first matters. A pending AutoPlayNextDialogue or WaitForEventTimeout
        // from the old step would otherwise call AdvanceStep or repeat the old line after the
        // switch.
        currentStep = step;
        // Each step starts from its first line. On a StepStart resume, this overrides the index
        // that LoadSaveData restored.
        currentDialogueIndex = 0;

        Debug.Log($"教程：开始步骤 {step}");
        
        // 获取步骤数据
        TutorialStepData stepData = GetStepData(step);
        // With no configuration entry, currentStep is still updated but no hooks, save or dialogue
        // follow. Completed and ExtraTutorialCompleted therefore need entries of their own for
        // FinishTutorial to run.
        if (stepData == null)
        {
            Debug.LogError($"教程：未找到步骤 {step} 的配置数据");
            return;
        }
        
        // 执行步骤开始回调
        stepData.onStepStart?.Invoke();

        // The configured onStepStart runs before the built-in gating, so RunWhenStartStep has the
        // last word on any control both touch.
        RunWhenStartStep(step);
        
        // 处理步骤的特殊情况
        if (step == TutorialStep.Completed || step == TutorialStep.ExtraTutorialCompleted)
        {
            // End steps ran their start hooks above, so ActivateAllButtons has already restored
            // the UI before FinishTutorial stops coroutines and clears the save.
            FinishTutorial();
            return;
        }
        
        // 先存步骤起点：只有一句台词的等待步骤会在 ShowDialogue 里直接存下"最后对话"，不能被它覆盖
        SaveTutorialProgress(DialogueStage.StepStart);

        // 检查是否有对话数据
        if (stepData.dialogues != null && stepData.dialogues.Length > 0)
        {
            // 开始显示对话
            ShowDialogue();
        }
        else
        {
            // A step without lines starts no timer, so only an event handler can move it on.
            Debug.LogWarning($"教程：步骤 {step} 没有配置对话内容");
        }
    }

    /// <summary>
    /// 播放当前索引对应的对话
    /// </summary>
    public void ShowDialogue()
    {
        // Reads currentStep and currentDialogueIndex as set by GoToStep, AutoNextDialogue or
        // LoadSaveData. The index must lie within the step's dialogues array.
        TutorialStepData stepData = GetStepData(currentStep);
        if (stepData == null || stepData.dialogues == null || stepData.dialogues.Length == 0)
        {
            Debug.LogError($"教程：步骤 {currentStep} 没有设置对话内容");
            return;
        }

        // The TutorialConfig asset supplies only the per-line altar animation and effect. When it
        // is missing, the line still plays with no animation change.
        TutorialData tutorialData = Resources.Load<TutorialData>("TutorialConfig");
        if (tutorialData == null)
        {
            Debug.LogError("教程：未找到TutorialData资源");
        }

        string dialogueText = stepData.dialogues[currentDialogueIndex];

        // 使用配置中的对话时间和延迟
        float displayTime = defaultDialogueTime;
        if (stepData.dialogueTimes != null && stepData.dialogueTimes.Length > currentDialogueIndex)
        {
            displayTime = stepData.dialogueTimes[currentDialogueIndex];
        }

        float delayTime = defaultDialogueDelay;
        if (stepData.dialogueDelays != null && stepData.dialogueDelays.Length > currentDialogueIndex)
        {
            delayTime = stepData.dialogueDelays[currentDialogueIndex];
        }

        // Typing time is the text length times the panel's per-character speed, and the panel
        // holds for what remains, at least 1 s. With 8 s display, 40 characters at 0.05 type in 2
        // s and hold 6 s; 200 characters type in 10 s and hold the 1 s floor.
        float availableTypingTime = altarTalkPanel != null ? dialogueText.Length * altarTalkPanel.typeSpeed : 0f;
        float remainingDisplayTime = Mathf.Max(displayTime - availableTypingTime, 1.0f);

        // 对话播放
        if (altarTalkPanel != null)
        {
            // Text passes through the i18N controller's Translate, together with the panel's own
            // text component, before display.
            altarTalkPanel.ShowDialogueWithDelay(remainingDisplayTime,
                MainController.Instance.i18N_Controller.Translate(dialogueText,
                    altarTalkPanel.talk_msg_text), default(Color), false, true);

            if (tutorialData != null && TownMng.Instance != null && TownMng.Instance.altar != null)
            {
                // 获取当前步骤的对话设置项
                TutorialData.DialogueEntry[] dialogues = tutorialData.GetDialogues(currentStep);
                // Config entries match dialogue lines by index, so lines beyond the config array's
                // length get no animation or effect.
                if (dialogues != null && dialogues.Length > currentDialogueIndex)
                {
                    // 设置祭坛动画
                    string animationName = dialogues[currentDialogueIndex].altarAnimation;
                    if (!string.IsNullOrEmpty(animationName))
                    {
                        TownMng.Instance.altar.GetComponent<AltarController>().SetState(animationName);
                    }

                    // 播放特效
                    string effectName = dialogues[currentDialogueIndex].effectName;
                    if (!string.IsNullOrEmpty(effectName))
                    {
                        PlayDialogueEffect(effectName);
                    }
                }
            }
        }

        // 判断是否是当前步骤的最后一个对话
        bool isLastDialogue = (currentDialogueIndex == stepData.dialogues.Length - 1);

        // The advance timer uses the full displayTime plus the delay, not the reduced hold. For
        // example, 8 s and 0.5 s give 8.5 s before the next line or step.
        if (isLastDialogue)
        {
            // Steps without a wait event run their last-line hooks and advance on a timer. Steps
            // with one hand over to WaitForEventTimeout, which runs the same hooks once and also
            // saves a LastDialogue point.
            if (string.IsNullOrEmpty(stepData.waitEventName))
            {
                RunWhenLastDialogue();
                // 最后一个对话，等待对话显示时间后进入下一步骤
                autoDialogueCoroutine = StartCoroutine(AutoPlayLastDialogue(displayTime + delayTime));
            }
            else
            {
                StartWaitForEvent(stepData);
            }
        }
        else
        {
            // 非最后一个对话，等待对话显示时间后自动前进到下一个对话
            autoDialogueCoroutine = StartCoroutine(AutoPlayNextDialogue(displayTime + delayTime));
        }
    }

    // 自动遍历固定顺序的台词数组
    private void AutoNextDialogue()
    {
        // 清除之前的对话计时器协程
        StopAllTutorialCoroutines();

        // 进入下一条台词
        currentDialogueIndex++;

        // Normally reached only from AutoPlayNextDialogue, which is started for lines before the
        // last, so the new index stays in range. The two branches below handle an index that has
        // run past the lines.
        TutorialStepData stepData = GetStepData(currentStep);
        Debug.Log($"教程：当前台词索引 {currentDialogueIndex}，台词数量：{(stepData != null ? stepData.dialogues.Length.ToString() : "无")}");
        // 小于台词数量，播放下一条台词
        if (stepData != null && currentDialogueIndex < stepData.dialogues.Length)
        {
            ShowDialogue();
            return;
        }

        // With a wait event configured, this returns without advancing or starting the repeat
        // loop. The step then moves only when its event handler fires.
        if (stepData != null && !string.IsNullOrEmpty(stepData.waitEventName))
        {
            Debug.Log($"教程：已播放完所有对话，等待事件 {stepData.waitEventName} 触发");
            return;
        }

        Debug.Log($"教程：已播放完所有对话");
        AdvanceStep();
    }

    /// <summary>
    /// 在开始步骤时设置界面状态
    /// </summary>
    /// <param name="step"></param>
    private void RunWhenStartStep(TutorialStep step)
    {
        // isSaveLoaded is consumed by whichever of this method or RunWhenLastDialogue runs first
        // after LoadSaveData. Only that one call skips one-time rewards, and later passes grant
        // them normally.
        bool loadedFromSave = isSaveLoaded; // 是否是从存档恢复的步骤
        if (isSaveLoaded)
        {
            Debug.Log($"教程：从存档恢复步骤 {step}");
            isSaveLoaded = false;
        }

        Debug.Log($"教程：执行步骤 {step} 的开始逻辑，来自存档: {loadedFromSave}");

        // Each case first hides everything with DeactivateNoNeedButtons and then re-enables what
        // the step needs. Putting an unlock before the deactivate would leave spawning locked.
        switch (step)
        {
            case TutorialStep.WelcomeIntro:
                Debug.Log($"教程：当前步骤是{TutorialStep.WelcomeIntro}");
                DeactivateNoNeedButtons();
                break;
            case TutorialStep.OnBuildingCompleted:
                Debug.Log($"教程：当前步骤是{TutorialStep.OnBuildingCompleted}");
                TownMng.Instance.altar.GetComponent<AltarController>().SetState("默认");
                // 这样防止重复计算
                if (!loadedFromSave)
                {
                    // Skipped on resume because GoToStep writes the StepStart save after this
                    // method, so the food was already granted before that save.
                    AddFoodToTown(400);
                }

                DeactivateNoNeedButtons();
                ActivateFoodButton();
                break;
            case TutorialStep.MonsterIntro:
                DeactivateNoNeedButtons();
                ActivateFoodButton();
                break;
            case TutorialStep.CollectTax:
                Debug.Log($"教程：当前步骤是{TutorialStep.CollectTax}");
                DeactivateNoNeedButtons();
                ActivateFoodButton();
                UnlockPlayerAutoSpawn();
                break;
            case TutorialStep.SummonMonster:
                Debug.Log($"教程：当前步骤是{TutorialStep.SummonMonster}");
                DeactivateNoNeedButtons();
                ActivateFoodButton();
                UnlockPlayerAutoSpawn();
                break;
            case TutorialStep.SummonAndKillBoss:
                Debug.Log($"教程：当前步骤是{TutorialStep.SummonAndKillBoss}");
                DeactivateNoNeedButtons();
                ActivateFoodButton();
                UnlockPlayerAutoSpawn();
                LimitMainMenuToMonsterAndSettingTabs();
                break;
            case TutorialStep.BossFightTip:
                // BossFightTip changes no UI and keeps whatever SummonAndKillBoss left in place.
                Debug.Log($"教程：当前步骤是{TutorialStep.BossFightTip}");
                break;
            case TutorialStep.UpgradeHouse:
                Debug.Log($"教程：当前步骤是{TutorialStep.UpgradeHouse}");
                DeactivateNoNeedButtons();
                ActivateFoodButton();
                UnlockPlayerAutoSpawn();
                LimitMainMenuToMonsterAndSettingTabs();
                ActivateTopUI();
                HideAllBuildingPanels();

                // 确保只有在首次到达该步骤时才执行一次性操作
                if (!loadedFromSave)
                {
                    // Ten TutorialReward.HonorItemId items with a spawn effect at (-5, 5) from the
                    // altar, under the same resume guard as the food above.
                    FXController.Instance.SpawnWithOffset(FXController.Instance.fx_monster_born,
                        TownMng.Instance.altar.transform, new Vector3(-5,5,-0.1f));
                    SpawnItemAtAltar(TutorialReward.HonorItemId, 10, new Vector3(-5f, 5f, -0.1f));
                }

                break;
            case TutorialStep.RecruitHero:
                Debug.Log($"教程：当前步骤是{TutorialStep.RecruitHero}");
                DeactivateNoNeedButtons();
                ActivateFoodButton();
                UnlockPlayerAutoSpawn();
                LimitMainMenuToMonsterAndSettingTabs();
                ActivateTopUI();
                HideAllBuildingPanels();
                ActivateHeroButtons();
                break;
            case TutorialStep.FinalWords:
                Debug.Log($"教程：当前步骤是{TutorialStep.FinalWords}");
                ActivateAllButtons();
                break;
            case TutorialStep.SacrificeStart:
                Debug.Log($"教程：当前步骤是{TutorialStep.SacrificeStart}");
                // Forces the altar hint toggle on and locks it. ExtraTutorialCompleted and
                // FinishTutorial make it interactable again.
                UIController.Instance.pnSetting.GetComponent<PnSetting>().toggleAltarHint.isOn = true;
                UIController.Instance.pnSetting.GetComponent<PnSetting>().toggleAltarHint.interactable = false;
                TownMng.Instance.altar.GetComponent<AltarController>().SetState("高强度待机");
                break;
            case TutorialStep.GetEgg:
                Debug.Log($"教程：当前步骤是{TutorialStep.GetEgg}");
                TownMng.Instance.altar.GetComponent<AltarController>().SetState("默认");
                break;
            case TutorialStep.Hatch:
                Debug.Log($"教程：当前步骤是{TutorialStep.Hatch}");
                TownMng.Instance.altar.GetComponent<AltarController>().SetState("默认");
                break;
            case TutorialStep.HatchEnd:
                Debug.Log($"教程：当前步骤是{TutorialStep.HatchEnd}");
                TownMng.Instance.altar.GetComponent<AltarController>().SetState("高强度待机");
                break;
            case TutorialStep.ExtraTutorialCompleted:
                Debug.Log($"教程：当前步骤是{TutorialStep.ExtraTutorialCompleted}");
                TownMng.Instance.altar.GetComponent<AltarController>().SetState("高强度待机");
                ActivateAllButtons();
                UIController.Instance.pnSetting.GetComponent<PnSetting>().toggleAltarHint.interactable = true;
                break;
            case TutorialStep.Completed:
                ActivateAllButtons();
                break;
        }
    }

    /// <summary>
    /// 在步骤最后一句对话时设置界面状态
    /// </summary>
    private void RunWhenLastDialogue()
    {
        // Called from ShowDialogue for steps without a wait event, and from WaitForEventTimeout's
        // first pass for steps with one. After a LastDialogue resume, this is the call that sees
        // isSaveLoaded and skips the rewards.
        bool loadedFromSave = isSaveLoaded;
        if (isSaveLoaded)
        {
            Debug.Log($"教程：从存档恢复最后对话，步骤 {currentStep}");
            isSaveLoaded = false;
        }

        Debug.Log($"教程：执行步骤 {currentStep} 的最后对话逻辑，来自存档: {loadedFromSave}");

        switch (currentStep)
        {
            case TutorialStep.WelcomeIntro:
                DeactivateNoNeedButtons();
                break;
            case TutorialStep.OnBuildingCompleted:
                // A LastDialogue resume skips this reward because WaitForEventTimeout saves only
                // after this method has run, so the reward predates the save.
                if (!loadedFromSave)
                {
                    FXController.Instance.SpawnWithOffset(FXController.Instance.fx_monster_born,
                        TownMng.Instance.altar.transform, new Vector3(-5f, 5f, -0.1f));
                    SpawnItemAtAltar(TutorialReward.HonorItemId, 10, new Vector3(-5f, 5f, -0.1f));
                }

                DeactivateNoNeedButtons();
                ActivateFoodButton();
                break;
            case TutorialStep.MonsterIntro:
            case TutorialStep.CollectTax:
                DeactivateNoNeedButtons();
                ActivateFoodButton();
                UnlockPlayerAutoSpawn();
                break;
            case TutorialStep.SummonMonster:
                DeactivateNoNeedButtons();
                ActivateFoodButton();
                UnlockPlayerAutoSpawn();
                LimitMainMenuToMonsterAndSettingTabs();
                break;
            case TutorialStep.SummonAndKillBoss:
                if (!loadedFromSave)
                {
                    // Applied once per pass through this step's last line; a LastDialogue resume
                    // skips it for the same reason as above.
                    TownMng.Instance.AddHot(1000f);
                }

                DeactivateNoNeedButtons();
                ActivateFoodButton();
                UnlockPlayerAutoSpawn();
                LimitMainMenuToMonsterAndSettingTabs();
                ActivateTopUI();
                break;
            case TutorialStep.UpgradeHouse:
                DeactivateNoNeedButtons();
                ActivateFoodButton();
                UnlockPlayerAutoSpawn();
                LimitMainMenuToMonsterAndSettingTabs();
                ActivateTopUI();
                HideAllBuildingPanels();
                break;
            case TutorialStep.RecruitHero:
                if (!loadedFromSave)
                {
                    // 1000 food spawns in ten batches of 100, spaced 0.05 s apart.
                    AddFoodToTown(1000);
                }

                DeactivateNoNeedButtons();
                ActivateFoodButton();
                UnlockPlayerAutoSpawn();
                LimitMainMenuToMonsterAndSettingTabs();
                ActivateTopUI();
                HideAllBuildingPanels();
                ActivateHeroButtons();
                break;
            case TutorialStep.FinalWords:
                ActivateAllButtons();
                break;
            case TutorialStep.SacrificeStart:
                // Only the hint toggle's value is set here; its interactable state is left as the
                // step start set it.
                UIController.Instance.pnSetting.GetComponent<PnSetting>().toggleAltarHint.isOn = true;
                break;
        }
    }

    // 播放对话配置的特效
    private void PlayDialogueEffect(string effectName)
    {
        // An empty name, "无" and "none" all mean no effect; only the last two are logged first.
        if (string.IsNullOrEmpty(effectName))
        {
            return;
        }

        Debug.Log("教程：播放对话特效 " + effectName);

        if (effectName == "无" || effectName == "none")
        {
            return;
        }

        // Three effect names are recognised, all placed relative to the altar. Any other name only
        // logs a warning.
        if (effectName == "祭坛动作")
        {
            if (TownMng.Instance != null && TownMng.Instance.altar != null)
            {
                TownMng.Instance.altar.GetComponent<AltarController>().PlaySpecialAnimation();
            }
        }
        else if (effectName == "烟雾")
        {
            if (FXController.Instance != null && TownMng.Instance != null && TownMng.Instance.altar != null)
            {
                // Smoke and birth effects both spawn 5 units above the altar with a 0.1 negative z
                // offset.
                FXController.Instance.SpawnWithOffset(FXController.Instance.fx_smoke,
                    TownMng.Instance.altar.transform, new Vector3(0f, 5f, -0.1f));
            }
        }
        else if (effectName == "生物出生")
        {
            if (FXController.Instance != null && TownMng.Instance != null && TownMng.Instance.altar != null)
            {
                FXController.Instance.SpawnWithOffset(FXController.Instance.fx_monster_born,
                    TownMng.Instance.altar.transform, new Vector3(0f, 5f, -0.1f));
            }
        }
        else
        {
            Debug.LogWarning("教程：未知的对话特效 " + effectName);
        }
    }

    /// <summary>
    /// 等待后进入下一步骤
    /// </summary>
    /// <param name="delayTime">等待时间</param>
    /// <returns></returns>
    IEnumerator AutoPlayLastDialogue(float delayTime)
    {
        // If GoToStep runs during the wait, StopAllTutorialCoroutines stops this coroutine and
        // AdvanceStep is not called for the old step.
        yield return new WaitForSeconds(delayTime);
        AdvanceStep();
    }

    /// <summary>
    /// 自动前进到下一个对话
    /// </summary>
    /// <param name="delayTime">等待时间</param>
    /// <returns></returns>
    IEnumerator AutoPlayNextDialogue(float delayTime)
    {
        // The wait ends in AutoNextDialogue, which stops the coroutine handles before moving the
        // index on.
        yield return new WaitForSeconds(delayTime);
        AutoNextDialogue();
    }

    // 开始等待步骤事件，期间重复最后一条台词
    private void StartWaitForEvent(TutorialStepData stepData)
    {
        // Only the wait handle is stopped here. GoToStep and AutoNextDialogue clear the
        // auto-dialogue handle before they reach this.
        if (dialogueTimerCoroutine != null)
        {
            StopCoroutine(dialogueTimerCoroutine);
        }

        // The coroutine runs synchronously up to its first yield, so the last-line hooks and the
        // LastDialogue save happen before this call returns.
        dialogueTimerCoroutine = StartCoroutine(WaitForEventTimeout(stepData));
        Debug.Log("教程：等待事件 " + stepData.waitEventName);
    }

    // 等待事件期间重复播放最后一个对话
    IEnumerator WaitForEventTimeout(TutorialStepData stepData)
    {
        if (stepData == null || stepData.dialogues == null || stepData.dialogues.Length == 0)
        {
            yield break;
        }

        if (!isTutorialActive)
        {
            Debug.LogWarning("教程系统：引导未激活，不再重复最后对话");
            yield break;
        }

        // 获取对话文本
        string dialogueText = stepData.dialogues[stepData.dialogues.Length - 1];

        // 使用配置中的对话时间
        float displayTime = defaultDialogueTime;
        // Takes the last entry of dialogueTimes whatever its length relative to dialogues, falling
        // back to defaultDialogueTime only when the array is null or empty.
        if (stepData.dialogueTimes != null && stepData.dialogueTimes.Length > 0)
        {
            displayTime = stepData.dialogueTimes[stepData.dialogueTimes.Length - 1]; // 使用最后一个对话的时间
        }

        // 尝试从TutorialData获取下一个对话播放的延迟时间
        TutorialData tutorialData = Resources.Load<TutorialData>("TutorialConfig");
        float nextDialogueDelay = repeatInterval;
        if (tutorialData != null)
        {
            // Looks up the config by stepData.step, which equals currentStep when called from
            // ShowDialogue or LoadSaveData.
            TutorialData.DialogueEntry[] dialogues = tutorialData.GetDialogues(stepData.step);
            if (dialogues != null && dialogues.Length > 0)
            {
                // 获取最后一个对话的delayToNextDialogue值
                nextDialogueDelay = dialogues[dialogues.Length - 1].delayToNextDialogue;
                Debug.Log($"教程系统：获取到下一个对话播放的延迟时间 {dialogues[dialogues.Length - 1].delayToNextDialogue}");
                // Delays of 0.1 s or less fall back to repeatInterval. With the default settings a
                // configured 0.05 gives a repeat every 10 s, while 3 gives one every 3 s.
                if (nextDialogueDelay <= 0.1f)
                {
                    nextDialogueDelay = repeatInterval;
                }
                Debug.Log($"教程系统：从配置获取下一个对话延迟时间: {nextDialogueDelay} 秒");
            }
        }
        else
        {
            Debug.Log($"教程系统：无法获取对话配置，使用默认间隔时间: {nextDialogueDelay} 秒");
        }

        // hasRepeated makes the last-line hooks and the save run once per wait, not on every
        // repeat.
        bool hasRepeated = false;
        while (isTutorialActive)
        {
            if (!hasRepeated)
            {
                Debug.Log("教程系统：开始重复最后对话");
                RunWhenLastDialogue();
                hasRepeated = true;
                SaveTutorialProgress(DialogueStage.LastDialogue);
            }

            // 重复播放最后一条台词
            if (altarTalkPanel != null)
            {
                // Repeats hold for the full displayTime, without subtracting typing time as
                // ShowDialogue does.
                altarTalkPanel.ShowDialogueWithDelay(displayTime,
                    MainController.Instance.i18N_Controller.Translate(dialogueText,
                        altarTalkPanel.talk_msg_text), default(Color), false, true);
                Debug.Log($"教程系统：重复播放最后一条台词: {dialogueText}，对话时间: {displayTime}，延迟时间: {nextDialogueDelay}");
            }

            yield return new WaitForSeconds(nextDialogueDelay);

            // The step check ends the loop after any step change that did not stop this coroutine;
            // GoToStep normally stops it through StopAllTutorialCoroutines.
            if (!isTutorialActive || currentStep != stepData.step)
            {
                Debug.Log($"教程系统：停止重复最后对话，引导激活: {isTutorialActive}，当前步骤: {currentStep}，等待步骤: {stepData.step}");
                yield break;
            }
        }
    }

    // 停止所有引导协程
    private void StopAllTutorialCoroutines()
    {
        // Handles are nulled so repeated calls, and the check in StartWaitForEvent, see no stale
        // coroutine.
        if (autoDialogueCoroutine != null)
        {
            StopCoroutine(autoDialogueCoroutine);
            autoDialogueCoroutine = null;
            Debug.Log("教程：停止自动对话协程");
        }

        if (dialogueTimerCoroutine != null)
        {
            StopCoroutine(dialogueTimerCoroutine);
            dialogueTimerCoroutine = null;
            Debug.Log("教程：停止对话计时协程");
        }

        // The panel itself is left open here; in this class only FinishTutorial closes it.
        if (altarTalkPanel != null && altarTalkPanel.isTalking)
        {
            altarTalkPanel.CancelScheduledHide();
        }
    }

    // 获取步骤数据
    private TutorialStepData GetStepData(TutorialStep step)
    {
        // Linear search over the configured array. With duplicate step entries the first one wins,
        // and null means the step is unconfigured.
        foreach (TutorialStepData stepData in tutorialSteps)
        {
            if (stepData.step == step)
            {
                return stepData;
            }
        }

        return null;
    }

    // 保存引导进度
    private void SaveTutorialProgress(DialogueStage pointType)
    {
        if (MainController.Instance == null || MainController.Instance.saveManager == null)
        {
            Debug.LogError("教程：无法保存进度，SaveManager实例为null");
            return;
        }

        // isAdvancedTutorialCompleted compares enum values, so it depends on where
        // ExtraTutorialCompleted sits in TutorialStep's declaration order.
        TutorialSaveData saveData = new TutorialSaveData
        {
            step = currentStep,
            pointType = pointType,
            dialogueIndex = currentDialogueIndex,
            isBasicTutorialCompleted = isTutorialCompleted,
            isAdvancedTutorialCompleted = currentStep >= TutorialStep.ExtraTutorialCompleted
        };
        MainController.Instance.saveManager.SaveTutorialData(saveData);
        Debug.Log($"教程：保存进度 - 步骤: {currentStep}, 存档点: {pointType}, 对话索引: {currentDialogueIndex}");
    }

    #region 引导完成逻辑

    /// <summary>
    /// 引导完成
    /// </summary>
    private void FinishTutorial()
    {
        // Clearing isTutorialActive first lets any WaitForEventTimeout loop still running exit at
        // its next check.
        isTutorialActive = false;
        isTutorialCompleted = true;
        
        UIController.Instance.pnSetting.GetComponent<PnSetting>().toggleDevSupportAltarSkin.interactable = true;
        UIController.Instance.pnSetting.GetComponent<PnSetting>().toggleAltarHint.interactable = true;

        // 清除之前的对话计时器协程
        StopAllTutorialCoroutines();
        // 清除对话面板
        if (altarTalkPanel != null)
        {
            altarTalkPanel.ClosePanel();
        }

        // 删除存档
        MainController.Instance.saveManager.SaveTutorialData(null);
        Debug.Log("教程：清除存档");

        // 保存引导设置
        if (currentStep == TutorialStep.ExtraTutorialCompleted)
        {
            // 额外引导完成状态保存
            MainController.Instance.saveManager.SaveAdvancedTutorialCompleted(true);
            Debug.Log("教程：完成额外引导");

            // Only the extra-tutorial ending records the advanced flag and clears building arrows
            // and the altar arrow effect; Completed records the basic flag instead.
            TownMng.Instance.ClearBuildingArrows();
            DestroyAltarMagicCircleArrow();
        }
        else
        {
            // 基础引导完成状态保存
            MainController.Instance.saveManager.SaveBasicTutorialCompleted(true);

            Debug.Log("教程：完成基础引导");
        }
    }

    #endregion

    #region 检查引导结果

    // 初始化入口，从存档恢复或检查引导结果
    private void LoadSaveData()
    {
        if (MainController.Instance == null || MainController.Instance.saveManager == null)
        {
            Debug.LogError("教程：无法加载存档，SaveManager实例为null");
            return;
        }

        TutorialSaveData saveData = MainController.Instance.saveManager.GetLoadedTutorialSaveData();

        // No saved progress means either a first launch or a finished tutorial, and
        // CheckTutorialResult tells them apart by the completion flags.
        if (saveData == null)
        {
            Debug.Log("教程：没有找到有效的教程存档");
            CheckTutorialResult();
            return;
        }

        // 使用存档数据恢复引导状态
        currentStep = saveData.step;
        currentDialogueIndex = saveData.dialogueIndex;
        isTutorialCompleted = saveData.isBasicTutorialCompleted;

        // Consumed by the next RunWhenStartStep or RunWhenLastDialogue, so one-time rewards
        // granted before the save are not given again.
        isSaveLoaded = true;

        // 设置面板状态
        isTutorialActive = true;
        UIController.Instance.pnSetting.GetComponent<PnSetting>().toggleDevSupportAltarSkin.interactable = false;
        UIController.Instance.pnSetting.GetComponent<PnSetting>().toggleAltarHint.interactable = false;

        Debug.Log($"教程：成功加载存档 - 步骤: {currentStep}, 存档点: {saveData.pointType}, 对话索引: {currentDialogueIndex}, 引导已激活: {isTutorialActive}, 进阶引导中: {IsAdvancedStepRange()}");

        // 根据存档中的点类型继续引导
        if (saveData.pointType == DialogueStage.StepStart)
        {
            // A StepStart resume replays the step from its first line, reapplying UI gating while
            // the flag suppresses its start rewards.
            GoToStep(currentStep);
            return;
        }

        if (saveData.pointType == DialogueStage.LastDialogue)
        {
            TutorialStepData stepData = GetStepData(currentStep);
            if (stepData != null)
            {
                // A LastDialogue resume goes straight to waiting, with the index on the last line
                // so later saves record it. Any other stage value leaves the tutorial marked
                // active with no dialogue running.
                currentDialogueIndex = stepData.dialogues.Length - 1;
                StartWaitForEvent(stepData);
            }
        }
    }

    // 检查引导结果
    private void CheckTutorialResult()
    {
        // Basic completion alone stops the automatic start, whether or not the advanced tutorial
        // is done. Otherwise StartTutorial runs as on a first launch.
        if (MainController.Instance.saveManager.IsBasicTutorialCompleted())
        {
            isTutorialCompleted = true;
            if (MainController.Instance.saveManager.IsAdvancedTutorialCompleted())
            {
                Debug.Log("教程：非首次进入游戏，无任何引导");
                return;
            }

            Debug.Log("教程：非首次进入游戏，可开启进阶引导");
            return;
        }

        StartTutorial();
    }

    #endregion

    #region 运行时检查

    /// <summary>
    /// 重置引导并重新开始
    /// </summary>
    public void ResetTutorialProgress()
    {
        // 清除保存的进度
        MainController.Instance.saveManager.ClearTutorialProgress();

        // 重置状态
        isTutorialActive = false;
        // Saved progress is cleared first, then state is reset to NotStarted before StartTutorial
        // moves it to WelcomeIntro.
        isTutorialCompleted = false;
        currentStep = TutorialStep.NotStarted;
        currentDialogueIndex = 0;
        // 清除之前的对话计时器协程
        StopAllTutorialCoroutines();
        StartTutorial();

        Debug.Log("教程：系统已重置");
    }

    /// <summary>
    /// 当前处于进阶引导过程时为true
    /// </summary>
    /// <returns></returns>
    public bool IsAdvancedStepRange()
    {
        // Relies on TutorialStep's declaration order: true from SacrificeStart up to, but not
        // including, ExtraTutorialCompleted.
        return currentStep >= TutorialStep.SacrificeStart && currentStep < TutorialStep.ExtraTutorialCompleted;
    }

    #endregion

    // 销毁魔法阵在祭坛
    private void DestroyAltarMagicCircleArrow()
    {
        // The reference is cleared after Destroy, so a second call does nothing.
        if (fx_empty_room_arrow_ins != null)
        {
            Destroy(fx_empty_room_arrow_ins);
            fx_empty_room_arrow_ins = null;
        }
    }

    #region 记录事件

    // 欢迎介绍完成
    private void OnWelcomeIntroCompleted()
    {
        // Each handler below checks currentStep first, so repeated or late events are ignored.
        if (currentStep == TutorialStep.WelcomeIntro)
        {
            Debug.Log("触发指引完成：OnWelcomeIntroCompleted()");
            AdvanceStep();
        }
    }

    // 建造完成
    private void OnBuildingCompleted1()
    {
        if (currentStep == TutorialStep.OnBuildingCompleted)
        {
            Debug.Log("触发指引完成：OnBuildingCompleted1()");
            AdvanceStep();
        }
    }

    // 建造完成
    private void OnBuildingCompleted2()
    {
        if (currentStep == TutorialStep.OnBuildingCompleted)
        {
            Debug.Log("触发指引完成：OnBuildingCompleted2()");
            AdvanceStep();
        }
    }

    // 建造完成
    private void OnBuildingCompleted3()
    {
        if (currentStep == TutorialStep.OnBuildingCompleted)
        {
            AdvanceStep();
        }
    }

    // 收税完成
    private void OnHarvest()
    {
        if (currentStep == TutorialStep.CollectTax)
        {
            AdvanceStep();
        }
    }

    // 主动召唤
    private void OnMonsterSummoned()
    {
        if (currentStep == TutorialStep.SummonMonster)
        {
            AdvanceStep();
        }
    }

    // boss召唤完成
    private void OnBossSummoned()
    {
        if (currentStep == TutorialStep.SummonAndKillBoss)
        {
            Debug.Log("触发指引完成：OnBossSummoned()");
            // Uses GoToStep rather than AdvanceStep; both lead from SummonAndKillBoss to
            // BossFightTip.
            GoToStep(TutorialStep.BossFightTip);
        }
    }

    // 击杀boss
    private void OnBossKilled()
    {
        if (currentStep == TutorialStep.BossFightTip)
        {
            Debug.Log("触发指引完成：OnMonsterSummoned()");
            AdvanceStep();
        }
    }

    // 祭坛升级完成
    private void OnUpgraded()
    {
        if (currentStep == TutorialStep.UpgradeHouse)
        {
            AdvanceStep();
        }
    }

    // 招募英雄完成
    private void OnHeroJoined()
    {
        if (currentStep == TutorialStep.RecruitHero)
        {
            AdvanceStep();
        }
    }

    // 献祭提示
    private void OnSacrificeHint()
    {
        if (currentStep == TutorialStep.SacrificeStart)
        {
            // Only logs; the step moves on when the bulk decompose event arrives.
            Debug.Log("教程：献祭引导进行中");
        }
    }

    // 献祭完成，获得蛋
    private void OnSacrificeCompleted()
    {
        if (currentStep == TutorialStep.SacrificeStart)
        {
            Debug.Log("触发指引完成：OnSacrificeCompleted()");
            // SacrificeStart, GetEgg and Hatch cannot leave through AdvanceStep, so these handlers
            // chain them with explicit GoToStep calls up to HatchEnd.
            GoToStep(TutorialStep.GetEgg);
        }
    }

    // 获得蛋，开始孵化
    private void OnEggObtained()
    {
        if (currentStep == TutorialStep.GetEgg)
        {
            Debug.Log("触发指引完成：OnEggObtained()");
            GoToStep(TutorialStep.Hatch);
        }
    }

    // 记录蛋孵化完毕
    private void OnHatchSpawned()
    {
        if (currentStep == TutorialStep.Hatch)
        {
            Debug.Log("触发切换孵化动画：OnHatchSpawned()");
            // HatchEnd advances normally, so unless it waits for an event, AdvanceStep leads on to
            // ExtraTutorialCompleted and FinishTutorial once its lines finish.
            GoToStep(TutorialStep.HatchEnd);
        }
    }

    #endregion
}
