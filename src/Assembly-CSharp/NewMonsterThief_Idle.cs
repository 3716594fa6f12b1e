using UnityEngine;

/// <summary>
/// 小偷怪物死亡状态：掉落荣誉奖励，并在计时结束后移除尸体
/// </summary>
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class MonsterGrabState : HeroStateBase
{
    private MonsterBrain 中文_怪物大脑;
    private MonsterFSM 中文_怪物有限状态机;
    private MonsterManager 中文_怪物管理器;
    private const float 中文_尸体消失时间 = 600f;

    public void StopWorking() => this.中文_怪物大脑.isWorking = false;

    public void ProcessThiefLootDefault()
    {
        if (this.中文_怪物管理器.isGrab || !this.中文_怪物管理器.isGround)
            return;
        if (this.中文_怪物管理器.monsterType != MonsterKind.theif)
        {
            this.中文_怪物有限状态机.SetState(MonsterState.patrol);
            return;
        }
        if (this.中文_怪物管理器.monsterUnit.isDead)
        {
            if (!this.中文_怪物管理器.monsterUnit.is_dropped_honor)
            {
                this.中文_怪物管理器.monsterUnit.is_dropped_honor = true;
                if (Random.value <= 0.97f)
                {
                    int num3 = TownMng.Instance.HotLevel;
                    if (int.Parse(ConfigTable.Get(TownMng.Instance.HotLevel.ToString()).GetThiefHonor()) == 0)
                        num3 = TownMng.Instance.HotLevel - 1;
                    int num4 = int.Parse(ConfigTable.Get(num3.ToString()).GetThiefHonor()) / 4;
                    int num5 = int.Parse(ConfigTable.Get(num3.ToString()).GetThiefHonor()) / 2;
                    if (num4 > 15)
                        num4 = 15;
                    if (num5 > 25)
                        num5 = 25;
                    TownMng.Instance.SpawnItem(Strings.StringTable.CachedString3158(), Random.Range(num4, num5), this.中文_怪物管理器.transform.position, this.中文_怪物管理器.monsterUnit.id.ToString(), Strings.StringTable.GetString114());
                }
                else
                {
                    int num6 = TownMng.Instance.HotLevel;
                    if (int.Parse(ConfigTable.Get(TownMng.Instance.HotLevel.ToString()).GetThiefHonor()) == 0)
                        num6 = TownMng.Instance.HotLevel - 1;
                    int num7 = int.Parse(ConfigTable.Get(num6.ToString()).GetThiefHonor());
                    int num8 = Mathf.FloorToInt(int.Parse(ConfigTable.Get(num6.ToString()).GetThiefHonor()) * 1.5f);
                    if (num7 > 100)
                        num7 = 100;
                    if (num8 > 150)
                        num8 = 150;
                    TownMng.Instance.SpawnItem(Strings.StringTable.CachedString3158(), Random.Range(num7, num8), this.中文_怪物管理器.transform.position, this.中文_怪物管理器.monsterUnit.id.ToString(), Strings.StringTable.GetString114());
                }
                TownMng.Instance.townData.TrySpawnGoblin(this.中文_怪物管理器.transform.position, 0.05f);
            }
            this.中文_怪物管理器.AnimatorHelp.dqz(Strings.StringTable.cmy());
            this.中文_怪物管理器.GetComponent<CapsuleCollider>().excludeLayers = (LayerMask) 768;
            if (this.中文_怪物管理器.GetComponent<MonsterTheif>().deadTimer >= 中文_尸体消失时间)
            {
                FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, this.中文_怪物管理器.gameObject.transform, 15f);
                this.中文_怪物管理器.DestroySelf();
                return;
            }
        }
        else
            this.中文_怪物有限状态机.SetState(MonsterState.patrol);
    }

    public MonsterGrabState(MonsterFSM 中文_状态机)
    {
        中文_怪物有限状态机 = 中文_状态机;
        中文_怪物管理器 = 中文_状态机.monsterManager;
        中文_怪物大脑 = 中文_状态机.brain;
        Bind(StartWorking, ProcessThiefLootDefault, StopWorking);
    }

    public void StartWorking() => this.中文_怪物大脑.isWorking = true;
}
