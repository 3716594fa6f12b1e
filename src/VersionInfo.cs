// 版本号（主.次.补丁）
public struct VersionInfo
{
    /// <summary>
    /// A default VersionInfo is 0.0.0, and the fields are set directly with no checks.
    /// </summary>
    public int Major;
    public int Minor;
    public int Patch;
}
