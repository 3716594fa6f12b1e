using UnityEngine;
using Strings;

/// <summary>
/// 定义角色的狂暴效果相关扩展方法，用于从角色单位直接获取狂暴倍率。
/// </summary>
/// <remarks>
/// 所有方法遵循“有效时返回具体倍率，否则返回 1”。
/// </remarks>
public static class RageBuffExtensions
{
    /// <summary>
    /// 获取当前角色狂暴状态的攻击倍率。
    /// </summary>
    /// <param name="unit">需要查询的角色单位。</param>
    /// <returns>存在狂暴状态时返回其攻击倍率，否则返回 1。</returns>
    public static float GetRageMultiplier(this MemberUnit unit)
    {
        RageBuff rageBuff = unit.GetBuffOrNull(StringTable.GetString205()) as RageBuff;
        if (rageBuff != null)
        {
            return rageBuff.GetAttackMultiplier();
        }
        return 1f;
    }

    /// <summary>
    /// 获取当前角色狂暴状态的攻速倍率。
    /// </summary>
    /// <param name="unit">需要查询的角色单位。</param>
    /// <returns>存在狂暴状态时返回其攻速倍率，否则返回 1。</returns>
    public static float GetRageSecondaryMultiplier(this MemberUnit unit)
    {
        RageBuff rageBuff = unit.GetBuffOrNull(StringTable.GetString205()) as RageBuff;
        if (rageBuff != null)
        {
            return rageBuff.GetAttackSpeedMultiplier();
        }
        return 1f;
    }

    /// <summary>
    /// 检查角色当前是否处于狂暴状态。
    /// </summary>
    /// <param name="unit">需要检查的角色单位。</param>
    /// <returns>存在狂暴状态时返回 true，否则返回 false。</returns>
    public static bool HasRageBuff(this MemberUnit unit)
    {
        return unit.IsBuffActive(StringTable.GetString205());
    }
}
