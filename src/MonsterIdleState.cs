/*
 * Idle state with no per-frame work; entering sets brain.isWorking to true and leaving sets it
 * back to false.
 */
using UnityEngine;

/// <summary>
/// 怪物待机状态：进入与退出时切换大脑的工作标志
/// </summary>
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class MonsterIdleState : HeroStateBase
{
    private MonsterBrain brain;
    private MonsterFSM fsm;
    private MonsterManager monster;

    public MonsterIdleState(MonsterFSM fsm)
    {
        this.fsm = fsm;
        monster = fsm.monsterManager;
        brain = fsm.brain;
        Bind(StartWorking, null, StopWorking);
    }

    public void StopWorking()
    {
        brain.isWorking = false;
    }

    public void StartWorking()
    {
        brain.isWorking = true;
    }
}
