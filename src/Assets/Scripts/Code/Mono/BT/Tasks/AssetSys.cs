using Strings;

// Names the hero movement tasks use: the body node that is flipped, the walk animation, the town's move-speed param.
public static class AssetSys
{
    public static readonly string local_scale_right = StringTable.BodyNodeName();
    public static readonly string Walk = StringTable.WalkAnimName();
    public static readonly string TrainingBedToSleepTime = StringTable.MoveSpeedParam();
}
