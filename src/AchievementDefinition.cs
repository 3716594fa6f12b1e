using System;

// One Steam achievement that SteamAchievementTracker checks: its Steam id, its name for the log, and the condition
// that unlocks it.
public class AchievementDefinition
{
    public string achievementId;
    public string displayName;
    public Func<bool> checkCondition;
}
