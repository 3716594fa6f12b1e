/*
 * Provides an on-screen debug panel for driving a TutorialManager by hand. Start resolves any
 * missing references, then fills a step dropdown from the TutorialStep enum and an event dropdown
 * from a fixed event list, and wires up the buttons. The buttons start, advance or reset the
 * tutorial, or fire the selected event. Update copies the manager's currentStep back into the step
 * dropdown every frame, so the dropdown follows step changes that come from elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TutorialTester : MonoBehaviour
{
    [Header("引用")]
    public TutorialManager tutorialManager;
    public TutorialData tutorialData;
    
    [Header("UI组件")]
    public Dropdown stepSelector; // 步骤选择下拉菜单
    public Button triggerEventButton; // 触发事件的按钮
    public Dropdown eventSelector; // 事件选择下拉菜单
    public Button startTutorialButton; // 启动新手教程按钮
    public Button nextStepButton; // 快速执行下一步按钮
    public Button resetTutorialButton; // 重置新手教程按钮
    
    // 预设的教程事件列表
    private List<string> tutorialEvents = new List<string>
    {
        TutorialManager.EVENT_TUTORIAL_START,
        TutorialManager.EVENT_STONE_BUTTON_SHOW,
        TutorialManager.EVENT_STONE_CLICKED,
        TutorialManager.EVENT_PRIZE_ARRIVED,
        TutorialManager.EVENT_TUTORIAL_COMPLETE
    };
    
    void Start()
    {
        // 如果没有设置引用，尝试自动查找
        if (tutorialManager == null)
        {
            // This only runs when the Inspector left the field empty; if no TutorialManager exists
            // in the scene, every handler below checks for null and does nothing.
            tutorialManager = FindObjectOfType<TutorialManager>();
        }
        
        if (tutorialData == null)
        {
            tutorialData = Resources.Load<TutorialData>("TutorialData");
        }
        
        SetupUIComponents();
    }
    
    // 设置UI组件
    private void SetupUIComponents()
    {
        // 设置步骤选择下拉菜单
        if (stepSelector != null)
        {
            stepSelector.ClearOptions();
            
            // 获取TutorialStep枚举的所有名称，并添加到下拉菜单
            List<string> stepNames = new List<string>();
            // Enum.GetNames returns names in value order. Dropdown index i is therefore cast
            // straight to (TutorialStep)i, which only matches when the enum values run 0, 1, 2 and
            // so on.
            foreach (string stepName in System.Enum.GetNames(typeof(TutorialStep)))
            {
                stepNames.Add(stepName);
            }
            stepSelector.AddOptions(stepNames);
            if (tutorialManager != null)
            {
                // The initial value is set before the listener is attached, so this sync does not
                // call GoToStep.
                stepSelector.value = (int)tutorialManager.currentStep;
            }
            stepSelector.onValueChanged.AddListener(OnStepSelectionChanged);
        }
        
        // 设置事件选择下拉菜单
        if (eventSelector != null)
        {
            eventSelector.ClearOptions();
            // The options come from the same list that the handlers index, so a dropdown index
            // maps directly to an event string.
            eventSelector.AddOptions(tutorialEvents);
            eventSelector.onValueChanged.AddListener(OnEventSelectionChanged);
        }
        
        // 设置触发事件按钮
        if (triggerEventButton != null)
        {
            triggerEventButton.onClick.AddListener(OnTriggerClicked);
        }
        
        // 设置启动教程按钮
        if (startTutorialButton != null)
        {
            startTutorialButton.onClick.AddListener(OnStartClicked);
        }
        
        // 设置快速下一步按钮（强制推进）
        if (nextStepButton != null)
        {
            nextStepButton.onClick.AddListener(OnNextStepClicked);
        }
        
        // 设置重置教程按钮
        if (resetTutorialButton != null)
        {
            resetTutorialButton.onClick.AddListener(OnResetClicked);
        }
    }
    
    // 触发当前选择的事件
    public void TriggerSelectedEvent()
    {
        if (tutorialManager != null && eventSelector != null)
        {
            // The index is always in range, because the dropdown holds exactly the entries of
            // tutorialEvents.
            string selectedEvent = tutorialEvents[eventSelector.value];
            
            
            tutorialManager.InvokeEvent(selectedEvent);
            Debug.Log("触发了流程提示事件: " + selectedEvent);
        }
    }
    
    // 当选择"启动新手教程"按钮被点击时调用
    public void OnStartClicked()
    {
        if (tutorialManager != null)
        {
            tutorialManager.StartTutorial();
            Debug.Log("教程已启动");
        }
    }
    
    // 当选择"重置新手教程"按钮被点击时调用
    public void OnResetClicked()
    {
        if (tutorialManager != null)
        {
            // 重置教程状态到初始状态
            tutorialManager.currentStep = TutorialStep.NotStarted;
            tutorialManager.isTutorialActive = false;
            tutorialManager.isTutorialCompleted = false;
            
            // 保存玩家数据
            if (MainController.Instance != null && MainController.Instance.saveManager != null)
            {
                MainController.Instance.saveManager.SavePlayerData(false);
            }
            
            // 更新UI显示
            if (stepSelector != null)
            {
                // Setting the value raises onValueChanged, but the new index equals currentStep,
                // so the guard in OnStepSelectionChanged skips GoToStep.
                stepSelector.value = (int)tutorialManager.currentStep;
            }
            
            Debug.Log("新手教程已重置");
        }
    }
    
    // 当事件选择器的值发生变化时调用
    public void OnEventSelectionChanged(int index)
    {
    }
    
    // 当步骤选择器的值发生变化时调用
    public void OnStepSelectionChanged(int index)
    {
        // This guard stops a loop: code paths such as Update, reset and next step set the dropdown
        // to currentStep, and only a real user choice differs from it and triggers a jump.
        if (tutorialManager != null && index != (int)tutorialManager.currentStep)
        {
            tutorialManager.GoToStep((TutorialStep)index);
        }
    }
    
    // 当下一步按钮被点击时调用
    public void OnNextStepClicked()
    {
        if (tutorialManager != null)
        {
            // 强制将教程推进到下一步
            tutorialManager.AdvanceStep();
            
            // 更新UI显示
            if (stepSelector != null)
            {
                // The dropdown is refreshed right away, so the log and the UI show the step that
                // AdvanceStep produced.
                stepSelector.value = (int)tutorialManager.currentStep;
            }
            
            Debug.Log("教程已强制推进到下一步: " + tutorialManager.currentStep.ToString());
        }
    }

    void Update()
    {
        // 实时更新UI显示当前步骤
        if (tutorialManager != null && stepSelector != null)
        {
            // 避免不必要的UI更新
            if (stepSelector.value != (int)tutorialManager.currentStep)
            {
                stepSelector.value = (int)tutorialManager.currentStep;
            }
        }
    }

    // 当触发新手教程事件按钮被点击时调用
    public void OnTriggerClicked()
    {
        if (tutorialManager != null && eventSelector != null)
        {
            // This repeats TriggerSelectedEvent and differs only in its log text.
            string selectedEvent = tutorialEvents[eventSelector.value];
            tutorialManager.InvokeEvent(selectedEvent);
            Debug.Log("触发了事件: " + selectedEvent);
        }
    }
}
