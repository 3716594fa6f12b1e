/*
 * Serializable record of tutorial progress: current step, dialogue stage and line index, plus both
 * completion flags.
 */
using OPS.Obfuscator.Attribute;
// 教程进度存档
[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class TutorialSaveData
{
    [DoNotRename] public TutorialStep step;
    [DoNotRename] public DialogueStage pointType;
    [DoNotRename] public int dialogueIndex;
    [DoNotRename] public bool isBasicTutorialCompleted;
    [DoNotRename] public bool isAdvancedTutorialCompleted;
}
