/// <summary>
/// 教程事件名（TutorialManager.InvokeEvent 的参数）
/// </summary>
public static class TutorialEvent
{
    /// <summary>
    /// Each value is spelled exactly like its constant name, and TutorialTriggers passes these
    /// through Fire to TutorialManager.InvokeEvent, so a step's waitEventName must match one of
    /// these strings exactly.
    /// </summary>
    public const string WelcomeIntroCompleted = "WelcomeIntroCompleted";
    public const string OnBuildingCompleted1 = "OnBuildingCompleted1";
    public const string OnBuildingCompleted2 = "OnBuildingCompleted2";
    public const string OnBuildingCompleted3 = "OnBuildingCompleted3";
    public const string OnHarvest = "OnHarvest";
    /// <summary>
    /// Fired by TutorialTriggers.Update when the remaining summon count drops between frames, not
    /// by a summon event.
    /// </summary>
    public const string OnMonsterSummoned = "OnMonsterSummoned";
    // TownMng 召唤关卡后发出的事件名
    public const string OnBossSummoned = "OnBossSummoned";
    public const string OnBossKilled = "OnBossKilled";
    public const string OnUpgraded = "OnUpgraded";
    public const string OnHeroJoined = "OnHeroJoined";
    public const string OnDecomposeButton1 = "OnDecomposeButton1";
    public const string OnBulkMonsterDecomposed = "OnBulkMonsterDecomposed";
    /// <summary>
    /// Fired once an egg has a non-empty building_guid during the GetEgg step.
    /// </summary>
    public const string OnApproachEgg = "OnApproachEgg";
    public const string OnHatchSpawned = "OnHatchSpawned";
}
