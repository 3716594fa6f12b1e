/*
 * The constructor reads the monster and brain from the MonsterFSM, and Bind registers StartWork on
 * entry and Stop on exit with no per-frame step. The brain therefore reports working from this
 * state's entry to its exit.
 */
using UnityEngine;

/// <summary>
/// 怪物工作状态：开始与停止时切换大脑的工作标志
/// </summary>
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class WorkingState : HeroStateBase
{
    private MonsterBrain brain;
    private MonsterFSM fsm;
    private MonsterManager monster;

    public void StartWork()
    {
        brain.isWorking = true;
    }

    public void Stop()
    {
        brain.isWorking = false;
    }

    public WorkingState(MonsterFSM fsm)
    {
        this.fsm = fsm;
        monster = fsm.monsterManager;
        brain = fsm.brain;
        Bind(StartWork, null, Stop);
    }
}
