using UnityEngine.Events;

/// <summary>
/// 一个教程步骤（由 TutorialInitializer 从 TutorialData 展开）
/// </summary>
[System.Serializable]
public class TutorialStepData
{
    public TutorialStep step;
    // 为空时最后一句对话后自动进入下一步，否则等待该事件
    public string waitEventName;
    // 对话的多语言key
    public string[] dialogues;
    public float[] dialogueTimes;
    public float[] dialogueDelays;
    public UnityEvent onStepStart;
}
