using Strings;

// Names the hero movement tasks use: the body node that is flipped, the walk animation, the town's move-speed param.
public static class HeroMoveNames
{
    public static readonly string BodyNode = StringTable.BodyNodeName();
    public static readonly string Walk = StringTable.WalkAnimName();
    public static readonly string MoveSpeed = StringTable.MoveSpeedParam();
}
