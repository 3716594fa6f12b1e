/*
 * Damages monsters that enter this object's trigger and may slow them. ConfigureFromMagic copies
 * damage, forces and param3 from a MagicUnit. OnTriggerEnter applies that damage once per monster
 * and passes param3 to ApplySlow as the slow chance. ApplySlow skips dead creatures before
 * rolling.
 */
using System.Collections.Generic;
using UnityEngine;

public class IceStone : MonoBehaviour
{
    private float base_damage;

    private float base_hor_force;

    private float base_ver_force;

    private float param3;  // 新增快慢速减速%

    private readonly HashSet<GameObject> hitMonsters = new HashSet<GameObject>();  // 每块冰石对每只怪物只生效一次（怪物身上有多个碰撞体）

    public void ConfigureFromMagic(MagicUnit mu)
    {
        this.base_damage = mu.base_damage;

        this.param3 = mu.param3;

        this.base_hor_force = mu.base_hor_force;

        this.base_ver_force = mu.base_ver_force;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Add returns false for a monster already hit, so the tag check and the set together limit
        // each stone to one hit per monster. ConfigureFromMagic must run first, or damage and
        // forces stay zero.
        if (other.gameObject.CompareTag("Monster") && hitMonsters.Add(other.gameObject))
        {
            other.gameObject.GetComponent<MonsterManager>().TakeDamage(this.base_damage, null, this.base_hor_force, this.base_ver_force, default(Vector3), Strings.StringTable.se(), false);

            ApplySlow(other.gameObject, ScriptLocalization.bossstuff.slow_down, this.param3);
        }
    }



    /// <summary>
    /// 堆叠减速buff
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="buffName"></param>
    /// <param name="chance"></param>
    void ApplySlow(GameObject obj, string buffName, float chance)
    {
        // 先检查生成目标是否已死亡
        MonsterManager mm = obj.GetComponent<MonsterManager>();
        if (mm != null && mm.monsterUnit.isDead) return;  //时执行方法结束遍历下一个

        HeroManager hm = obj.GetComponent<HeroManager>();
        if (hm != null && hm.heroUnit.isDead) return;

        // chance acts as a probability: 0.25 slows about one entry in four, and 0 never slows.
        if (UnityEngine.Random.value < chance)
        {
            Buff newBuff = Buff.CreateBuff(
               buffName,
               ScriptLocalization.buff.slow_down,
               null,
               obj,
               1,
               null);
            if (newBuff != null)
            {
                obj.GetComponent<CreatureManager>().buffManager.AddBuff(newBuff);
            }
        }
    }

}
