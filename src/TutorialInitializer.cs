/*
 * Sets up the tutorial when the scene starts. Awake finds or creates the manager and trigger
 * components, and requires an altar talk panel that already exists. It gives that panel to the
 * manager and turns the TutorialData asset into the manager's step array. Start then runs a
 * coroutine that waits one frame and starts the core guide on the triggers. StopTutorial ends the
 * tutorial early.
 */
using UnityEngine;

/// <summary>
/// 教程初始化器，用于在游戏开始时初始化教程系统
/// 功能：
/// 1. 自动查找或创建教程管理器
/// 2. 自动查找或创建教程触发器
/// 3. 自动查找祭坛对话面板
/// 4. 配置教程管理器的祭坛对话面板引用
/// 5. 启动教程核心引导
/// 使用方法：
/// 1. 将此脚本挂载到场景中的任意GameObject上
/// 2. 确保场景中已存在TutorialManager和TutorialTriggers，或设置为自动创建
/// 3. 设置教程管理器的祭坛对话面板引用，或设置为自动查找
/// </summary>
public class TutorialInitializer : MonoBehaviour {
    // 教程管理器引用
    [Header("教程管理器引用")]
    public TutorialManager tutorialManager;

    // 祭坛对话面板引用
    public PnAltarTalk altarTalkPanel;

    // 教程触发器引用
    public TutorialTriggers tutorialTriggers;

    // ScriptableObject教程数据引用
    [Header("教程数据")]
    public TutorialData tutorialData;

    // 是否启用教程自动触发
    [Header("设置")]
    public bool enableTutorial = true;

    void Awake() {
        // 如果教程未启用，直接返回
        if (!enableTutorial) return;

        // 查找教程管理器
        if (tutorialManager == null) {
            tutorialManager = FindObjectOfType<TutorialManager>();
            if (tutorialManager == null) {
                // A manager created here has no inspector values, so only the panel reference and
                // the steps assigned below are filled in.
                GameObject tutorialManagerObj = new GameObject("TutorialManager");
                tutorialManager = tutorialManagerObj.AddComponent<TutorialManager>();
            }
        }

        // 查找祭坛对话面板
        if (altarTalkPanel == null) {
            altarTalkPanel = FindObjectOfType<PnAltarTalk>();
            if (altarTalkPanel == null) {
                Debug.LogError("无法找到祭坛对话面板，请确保场景中存在PnAltarTalk组件");
                // Returning here skips the trigger lookup, the panel hand-off and
                // SetupTutorialFlow, so tutorialSteps keeps whatever it had. Start still runs the
                // coroutine.
                return;
            }
        }

        // 查找教程触发器
        if (tutorialTriggers == null) {
            tutorialTriggers = FindObjectOfType<TutorialTriggers>();
            if (tutorialTriggers == null) {
                GameObject tutorialTriggersObj = new GameObject("TutorialTriggers");
                tutorialTriggers = tutorialTriggersObj.AddComponent<TutorialTriggers>();
            }
        }

        // 设置教程管理器的祭坛对话面板引用
        tutorialManager.altarTalkPanel = altarTalkPanel;

        // 配置教程流程
        SetupTutorialFlow();

        Debug.Log("教程系统已在Awake中初始化，教程步骤数: " + (tutorialManager.tutorialSteps != null ? tutorialManager.tutorialSteps.Length.ToString() : "0"));
    }

    void Start() {
        // 如果教程未启用，直接返回
        if (!enableTutorial) return;

        // 开始教程系统的协程
        StartCoroutine(InitializeTutorialCoroutine());
    }

    System.Collections.IEnumerator InitializeTutorialCoroutine() {
        // 等待一帧，确保所有组件都已初始化
        yield return null;

        // 启动核心引导
        if (tutorialTriggers != null) {
            // This is skipped if Awake returned before finding or creating triggers and none were
            // assigned in the inspector.
            tutorialTriggers.StartTutorialCoreGuide();
            Debug.Log("教程核心引导已启动");
        }
    }

    void SetupTutorialFlow() {
        // 如果没有设置教程数据，尝试加载
        if (tutorialData == null) {
            // If the asset can't be loaded from Resources, the early return leaves the manager's
            // existing steps unchanged.
            tutorialData = Resources.Load<TutorialData>("TutorialData");
            if (tutorialData == null) {
                Debug.LogError("无法找到TutorialData资源");
                return;
            }
        }

        // 从ScriptableObject中获取教程步骤
        System.Collections.Generic.List<TutorialStepData> stepsList = new System.Collections.Generic.List<TutorialStepData>();
        // Each asset step is copied into a new TutorialStepData. Its dialogue entries are split
        // into three parallel arrays, so index i of dialogues, dialogueTimes and dialogueDelays
        // all describe the same line. For example, a step with two dialogue entries yields three
        // arrays of length 2.
        foreach (var step in tutorialData.steps) {
            TutorialStepData newStep = new TutorialStepData();
            newStep.step = step.step;
            newStep.waitEventName = step.waitEventName;

            // 提取对话文本
            System.Collections.Generic.List<string> dialogues = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<float> dialogueTimes = new System.Collections.Generic.List<float>();
            System.Collections.Generic.List<float> dialogueDelays = new System.Collections.Generic.List<float>();

            foreach (var dialogue in step.dialogues) {
                dialogues.Add(dialogue.text);
                dialogueTimes.Add(dialogue.displayTime);
                dialogueDelays.Add(dialogue.delayToNextDialogue);
            }

            newStep.dialogues = dialogues.ToArray();
            newStep.dialogueTimes = dialogueTimes.ToArray();
            newStep.dialogueDelays = dialogueDelays.ToArray();
            // Each built step gets a new UnityEvent that starts with no listeners.
            newStep.onStepStart = new UnityEngine.Events.UnityEvent();

            stepsList.Add(newStep);
        }

        // 设置教程步骤
        tutorialManager.tutorialSteps = stepsList.ToArray();
    }

    public void StopTutorial() {
        if (tutorialManager != null) {
            // When a manager exists, the method returns right after jumping to Completed, so the
            // functional lock and the log below run only when tutorialManager is null.
            tutorialManager.GoToStep(TutorialStep.Completed);
            return;
        }
        MainController.Instance.saveManager.EnableFunctionalLock();
        Debug.Log("教程已停止");
    }
}
