using UnityEngine;

/// <summary>
/// 怪物工作状态：开始与停止时切换大脑的工作标志
/// </summary>
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class WorkingState : HeroStateBase
{
    private MonsterBrain 中文_怪物大脑;
    private MonsterFSM 中文_怪物有限状态机;
    private MonsterManager 中文_怪物管理器;

    public void StartWork()
    {
        中文_怪物大脑.isWorking = true;
    }

    public void Stop()
    {
        中文_怪物大脑.isWorking = false;
    }

    public void OnEnter()
    {
    }

    public WorkingState(MonsterFSM 中文_状态机)
    {
        中文_怪物有限状态机 = 中文_状态机;
        中文_怪物管理器 = 中文_状态机.monsterManager;
        中文_怪物大脑 = 中文_状态机.brain;
        Bind(StartWork, null, Stop);
    }
}
