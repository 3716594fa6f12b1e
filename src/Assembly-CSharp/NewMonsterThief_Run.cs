using UnityEngine;

/// <summary>
/// 怪物追击状态：在限定时间内朝随机方向冲刺，超时或失去目标后回到巡逻
/// </summary>
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class MonsterEscapeState : HeroStateBase
{
    private MonsterBrain 中文_怪物大脑;
    private MonsterFSM 中文_怪物有限状态机;
    private MonsterManager 中文_怪物管理器;
    private GameObject 中文_目标;
    private float 中文_冲刺速度;
    private float 中文_计时器 = 1.5f;
    private int 中文_方向 = 1;

    public MonsterEscapeState(MonsterFSM 中文_状态机)
    {
        中文_怪物有限状态机 = 中文_状态机;
        中文_怪物管理器 = 中文_状态机.monsterManager;
        中文_怪物大脑 = 中文_状态机.brain;
        Bind(StartChase, IdleMove, StopWorking);
    }

    public void StopWorking()
    {
        中文_怪物大脑.isWorking = false;
        中文_计时器 = 1.5f;
    }

    public void StartChase()
    {
        中文_怪物大脑.isWorking = true;
        中文_目标 = 中文_怪物管理器.target;
        if (中文_怪物管理器.monsterType == MonsterKind.theif && 中文_怪物管理器.GetComponent<MonsterTheif>() != null && 中文_怪物管理器.GetComponent<MonsterTheif>().monsterUnit.isSlave)
            中文_计时器 = 0.2f;
        else if (中文_怪物管理器.monsterType == MonsterKind.fox)
            中文_计时器 = 0.8f;
        else
            中文_计时器 = 1.5f;
        中文_冲刺速度 = 中文_怪物管理器.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293());
        中文_方向 = (double) Random.value >= 0.5 ? 1 : -1;
        if ((UnityEngine.Object) 中文_目标 != (UnityEngine.Object) null)
            return;
        Debug.Log((object) Strings.StringTable.caa());
    }

    private void 中文_通用碰撞设置()
    {
        MonsterTheif component = this.中文_怪物管理器.GetComponent<MonsterTheif>();
        if ((UnityEngine.Object) component != (UnityEngine.Object) null && component.monsterUnit != null && (component.monsterUnit.isSlave || component.monsterUnit.isDead))
            中文_怪物管理器.GetComponent<CapsuleCollider>().excludeLayers = (LayerMask) 768;
        else if (this.中文_怪物管理器.monsterType == MonsterKind.fox || this.中文_怪物管理器.monsterType == MonsterKind.theif)
            this.中文_怪物管理器.GetComponent<CapsuleCollider>().excludeLayers = (LayerMask) 512;
        else
            this.中文_怪物管理器.GetComponent<CapsuleCollider>().excludeLayers = (LayerMask) 512;
    }

    public void IdleMove()
    {
        if (中文_怪物管理器.monsterUnit.isDead)
            return;
        if (中文_目标 == null)
        {
            中文_怪物管理器.target = null;
            this.中文_通用碰撞设置();
            中文_怪物有限状态机.SetState(MonsterState.patrol);
        }
        else
        {
            中文_计时器 -= Time.deltaTime;
            if (中文_计时器 <= 0f)
            {
                中文_怪物管理器.target = null;
                中文_目标 = null;
                this.中文_通用碰撞设置();
                中文_怪物有限状态机.SetState(MonsterState.patrol);
            }
            else
            {
                this.中文_怪物管理器.GetComponent<CapsuleCollider>().excludeLayers = (LayerMask) 768;
                this.中文_怪物管理器.transform.localScale = new Vector3((float) (中文_方向 > 0 ? 1 : -1), 1f, 1f);
                this.中文_怪物管理器.GetComponent<Rigidbody>().velocity = new Vector3(中文_方向 * 中文_怪物管理器.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * 1.7f * Time.fixedDeltaTime * 800f, this.中文_怪物管理器.GetComponent<Rigidbody>().velocity.y, 0.0f);
                中文_怪物管理器.AnimatorHelp.dqz(Strings.StringTable.btx());
            }
        }
    }
}
