/// <summary>
/// Lists two dialogue stages, where StepStart is 0 and so the default.
/// </summary>
public enum DialogueStage
{
    StepStart,
    LastDialogue
}
