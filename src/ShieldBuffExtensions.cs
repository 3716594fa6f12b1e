using UnityEngine;
using Strings;

/// <summary>
/// 提供角色护盾相关能力的扩展方法集合，方便直接从角色单位上读取护盾状态和实际值。
/// </summary>
public static class ShieldBuffExtensions
{
    /// <summary>
    /// 检查当前角色是否已经存在可用的护盾。
    /// </summary>
    /// <param name="unit">需要执行查询的角色实例。</param>
    /// <returns>当角色存在护盾且剩余护盾值大于 0 时返回 true，否则返回 false。</returns>
    public static bool HasActiveShield(this MemberUnit unit)
    {
        if (unit == null || !unit.IsBuffActive(StringTable.GetString204()))
        {
            return false;
        }

        return GetShieldAmount(unit) > 0f;
    }

    /// <summary>
    /// 从角色上读取当前护盾的具体数值，便于业务逻辑直接判断剩余护盾容量。
    /// </summary>
    /// <param name="unit">目标角色实例。</param>
    /// <returns>
    /// 当存在护盾时返回剩余护盾值，若不存在护盾则返回 0。
    /// </returns>
    /// <remarks>
    /// 该方法与 <see cref="HasActiveShield"/> 搭配使用，前者获取实时数值，后者判断是否存在。
    /// </remarks>
    public static float GetShieldAmount(this MemberUnit unit)
    {
        if (unit == null || !unit.IsBuffActive(StringTable.GetString204()))
        {
            return 0f;
        }

        if (!(unit.GetBuffOrNull(StringTable.GetString204()) is ShieldBuff shieldBuff))
        {
            return 0f;
        }

        return shieldBuff.GetCurrentShield();
    }

    /// <summary>
    /// 为目标 GameObject 所代表的角色快速挂载护盾状态。
    /// </summary>
    /// <param name="obj">目标角色的 GameObject。</param>
    /// <param name="trait">护盾数值参数，当前未使用。</param>
    /// <param name="duration">护盾持续时间参数，当前未使用。</param>
    /// <param name="probability">护盾类型参数，当前未使用。</param>
    /// <param name="level">护盾等级，默认 1，对应配置表中的 level。</param>
    /// <remarks>
    /// 若 GameObject 上不存在 BuffManager，则方法会直接返回，避免空引用。
    /// 护盾数值与持续时间由等级配置决定。
    /// </remarks>
    public static void ApplyShieldBuffWithLevel(this GameObject obj, float trait, float duration = 30f, string probability = "magic", int level = 1)
    {
        if (obj == null)
        {
            return;
        }

        BuffManager buffManager = obj.GetComponent<BuffManager>();
        if (buffManager == null)
        {
            return;
        }

        ShieldBuff shieldBuff = new ShieldBuff(level);

        buffManager.ApplyBuffDirect(shieldBuff);
    }

    /// <summary>
    /// 让角色的护盾吸收伤害。
    /// </summary>
    /// <param name="unit">伤害承受者。</param>
    /// <param name="value">原始伤害值。</param>
    /// <returns>吸收后剩余的伤害值。</returns>
    public static float AbsorbDamage(this MemberUnit unit, float value)
    {
        if (unit == null || value <= 0f)
        {
            return 0f;
        }

        if (unit.IsBuffActive(StringTable.GetString204()))
        {
            if (unit.GetBuffOrNull(StringTable.GetString204()) is ShieldBuff shieldBuff)
            {
                value = shieldBuff.AbsorbIncomingDamage(value);
            }
        }

        return value;
    }

}
