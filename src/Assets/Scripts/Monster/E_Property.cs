/// <summary>
/// 怪物属性键
/// </summary>
public static class E_Property
{
    public const string Interval = "speedAttack";
}
