using UnityEngine;

/// <summary>
/// 怪物待机状态：进入与退出时切换大脑的工作标志
/// </summary>
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class MonsterIdleState : HeroStateBase
{
    private MonsterBrain 中文_怪物大脑;
    private MonsterFSM 中文_怪物有限状态机;
    private MonsterManager 中文_怪物管理器;

    public MonsterIdleState(MonsterFSM 中文_状态机)
    {
        中文_怪物有限状态机 = 中文_状态机;
        中文_怪物管理器 = 中文_状态机.monsterManager;
        中文_怪物大脑 = 中文_状态机.brain;
        Bind(StartWorking, null, StopWorking);
    }

    public void StopWorking()
    {
        中文_怪物大脑.isWorking = false;
    }

    public void OnEnter()
    {
    }

    public void StartWorking()
    {
        中文_怪物大脑.isWorking = true;
    }
}
