/*
 * Serializable record of one minion instance, pairing its id strings with current hp and attack
 * values.
 */
using UnityEngine;

[System.Serializable]
public class MinionUnit
{
    public string guid;      // 每个实例的唯一标识
    public string minionID;  // 对应具体怪物类型的标识
    // 实际属性值
    public float hp;
    public float attack;

    public void AssignHpAndAttack(float hp, float attack)
    {
        this.hp = hp;
        this.attack = attack;
    }

}
