/*
 * Drives a monster toward its target building to take its tax, then plays a finishing animation
 * and hands the monster back to patrol. OnStart caches the target from MonsterManager and resets
 * the flag and the one-second timer. OnUpdate runs in two phases: it walks until within 50 units
 * horizontally and takes coins once, then counts the timer down while isOver is set. Monsters
 * whose unit is marked isSlave add the whole tax to a tax station's running total instead of
 * reducing the building's tax. Such a monster may also be destroyed when that total passes the
 * station's label value.
 */
#pragma warning disable CS0642 //Possible mistaken empty statement

using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
#pragma warning disable //
///要偷税收的怪物
public class BTMonsterStealFight : Action
{
    public SharedFloat Speed;//速度
    GameObject taxBuilding;//建筑
    /// <summary>
    /// Set after the single take of coins; it switches OnUpdate from the approach phase to the
    /// finish phase.
    /// </summary>
    bool isOver;//是否偷完了
    /// <summary>
    /// Seconds left in the finishing animation; reset to 1 in OnStart so each run waits about one
    /// second before leaving.
    /// </summary>
    float stealTimer = 1;//偷的时长
    /// <summary>
    /// +1 when the building lies to the right and -1 otherwise; it multiplies the horizontal
    /// velocity.
    /// </summary>
    int direction = 1;
    public override void OnStart()
    {
        // The manager's target is copied each time the task starts; a null target leaves
        // taxBuilding null, and OnUpdate fails on its first tick.
        if (GetComponent<MonsterManager>().target != null)
        {
            taxBuilding = GetComponent<MonsterManager>().target;

        }

        if (GetComponent<MonsterManager>().target == null)
        {
            taxBuilding = null;
        }

        Speed = (SharedFloat)GetComponent<MonsterManager>().monsterUnit.FindAttrOfKeyType(Strings.StringTable.GetString293());//速度
        isOver = false;//是否偷完了
        stealTimer = 1;
    }
    //OnUpdate 执行体 状态返回
    public override TaskStatus OnUpdate()
    {

        // A dead monster keeps the task running without moving or stealing, so the tree stays on
        // this branch.
        if (GetComponent<MonsterManager>().monsterUnit.isDead)
        {
            return TaskStatus.Running;
        }

        if (taxBuilding == null)
        {
            // Also clears the manager's target, so the next OnStart sees no building either.
            GetComponent<MonsterManager>().target = null;
            return TaskStatus.Failure;
        }
        if (taxBuilding.GetComponent<BuildingController>() == null)
        {
            taxBuilding = null;
            Debug.Log(Strings.StringTable.StealBuildingMissingLog());
            return TaskStatus.Failure;
        }
        else
        {
            if (isOver)
            {
                MonsterTheif monsterTheif = GetComponent<MonsterTheif>();
                // 判断怪物是否为队友（isSlave = true）  
                if (monsterTheif != null && monsterTheif.monsterUnit != null && monsterTheif.monsterUnit.isSlave)
                {
                    //检查taxStation是否存在
                    if (monsterTheif.taxStation != null)
                    {

                        //对比怪偷的跟税收增加的总数
                        string levelData = monsterTheif.taxStation.GetLabelText(1);
                        int samDay;
                        // The label text must parse as an integer; otherwise an error is logged
                        // and the generic finish below runs.
                        if (!string.IsNullOrEmpty(levelData) && int.TryParse(levelData, out samDay))
                        {
                            // Example: label 100 with stealTotalCoin 80 returns to patrol at once,
                            // with no animation; equal totals fall through to the generic finish.
                            if (monsterTheif.taxStation.data.stealTotalCoin < samDay)
                            {
                                taxBuilding = null;
                                GetComponent<MonsterManager>().MonsterMachine.SetState(MonsterState.patrol);
                                return TaskStatus.Success;
                            }
                            else if (monsterTheif.taxStation.data.stealTotalCoin > samDay)//怪偷取的多 清零并销毁自身
                            {
                                GetComponent<MonsterManager>().AnimatorHelp.Play(Strings.StringTable.StealFinishAnim());
                                stealTimer -= Time.deltaTime;
                                if (stealTimer <= 0)
                                {

                                    // The total is cleared only when the timer runs out; until
                                    // then each tick returns Running.
                                    monsterTheif.taxStation.data.stealTotalCoin = 0;
                                    monsterTheif.DestroySelf();
                                }
                                return TaskStatus.Running;
                            }
                        }
                        else
                        {
                            Debug.LogError(Strings.StringTable.StealLevelDataErrorLog());
                        }
                    }
                    else
                    {
                        Debug.LogError(Strings.StringTable.StealTaxStationMissingLog());
                    }
                }

                GetComponent<MonsterManager>().AnimatorHelp.Play(Strings.StringTable.StealFinishAnim());
                stealTimer -= Time.deltaTime;
                if (stealTimer <= 0)
                {

                    MonsterTheif MT = GetComponent<MonsterTheif>();
                    // 判断怪物是否为队友（isSlave = true）  
                    if (MT != null && MT.monsterUnit != null && MT.monsterUnit.isSlave)
                    {
                        // excludeLayers is a bit mask: (1 << 8) | (1 << 9) = 768 stops collisions
                        // with layers 8 and 9 for isSlave monsters, while others exclude only
                        // layer 9 (512).
                        GetComponent<CapsuleCollider>().excludeLayers = (1 << 8) | (1 << 9);
                    }
                    else
                    {
                        GetComponent<CapsuleCollider>().excludeLayers = (1 << 9);
                    }
                    GetComponent<MonsterManager>().MonsterMachine.SetState(MonsterState.patrol);
                    return TaskStatus.Success;
                }
                return TaskStatus.Running;
            }

            // Only x of this point is used below; y comes from the building and z from the
            // monster.
            Vector3 tartget = new Vector3(taxBuilding.transform.position.x, taxBuilding.transform.position.y, transform.position.z);

            //判断方向
            if (taxBuilding.transform.position.x > transform.position.x)
            {
                direction = 1;
                // Mirroring the whole transform through its x scale turns the monster to face the
                // building.
                transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                direction = -1;
                transform.localScale = new Vector3(-1, 1, 1);

            }


            // With y and z zeroed this is the absolute x difference: a monster at x 30 and a
            // building at x 75 are 45 apart, which is close enough to steal.
            if (Vector3.Distance(new Vector3(transform.position.x, 0, 0), new Vector3(tartget.x, 0, 0)) < 50f)//水平距离小于50
            {

                BuildingController bC = taxBuilding.GetComponent<BuildingController>();
                if (bC != null && bC.buildingUnit.tax > 0)
                {
                    // Takes a tenth of the tax, truncated when subtracted: a tax of 57 gives 5.7,
                    // so 5 coins leave and 52 stay, and any tax under 10 removes nothing.
                    float count = bC.buildingUnit.tax * 0.1f;



                    // The coin anchor, the child named after level minus one and the plane object
                    // are all looked up by name; the spawned effect's particles collide with that
                    // plane.
                    GameObject go = FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_coin_particle, taxBuilding.transform.Find(Strings.StringTable.CoinFxAnchorName()), 15f);//创建偷钱的FX
                    TweenHelper.RewindAndPlayTween(taxBuilding.transform.Find((bC.buildingUnit.level - 1).ToString()).gameObject, Strings.StringTable.StealTweenName());
                    (go.transform.Find(Strings.StringTable.CoinParticleChildName()).GetComponent<ParticleSystem>().collision).SetPlane(0, MainController.Instance.GameScene.transform.Find(Strings.StringTable.StringAt1067()));//传入清除烟火的 平面

                    if (!GetComponent<MonsterManager>().monsterUnit.isSlave)
                    {
                        bC.buildingUnit.tax -= (int)count;
                        //减少该建筑的税收
                        TownMng.Instance.ShowCoinGain(-(int)count, bC.gameObject.transform.Find((bC.buildingUnit.level - 1).ToString()).gameObject);
                    }
                    else
                    {
                        // isSlave monsters move the building's whole tax into the station total
                        // rather than a tenth, then trigger the building's own click handling.
                        GetComponent<MonsterTheif>().taxStation.data.stealTotalCoin += bC.buildingUnit.tax;
                        bC.OnClick();
                    }

                    // Taking happens once per run; from the next tick only the finish phase runs.
                    isOver = true;
                    return TaskStatus.Running;
                }
            }

            // Velocity is set only while there is no knockback, so knockback motion is not
            // overwritten. Example: at a 0.02 fixed step, speed 5 gives 5 × 1.15 × 0.02 × 800 = 92
            // along direction, with y velocity kept.
            if (GetComponent<MonsterManager>().knockbackVelocity.magnitude == 0)
            {
                GetComponent<Rigidbody>().velocity = new Vector3(direction * GetComponent<MonsterManager>().monsterUnit.FindAttrOfKeyType(Strings.StringTable.GetString293()) * 1.15f * Time.fixedDeltaTime * 800, GetComponent<Rigidbody>().velocity.y, 0);
            }


            GetComponent<MonsterManager>().AnimatorHelp.Play(Strings.StringTable.MonsterWalkAnim());

            //返回
            if (taxBuilding.GetComponent<BuildingController>().buildingUnit.tax <= 0)
            {

                // Reached when the building has no tax left, including one already in range;
                // patrol is set before Failure is returned.
                taxBuilding = null;
                GetComponent<MonsterManager>().MonsterMachine.SetState(MonsterState.patrol);
                return TaskStatus.Failure;
            }
            return TaskStatus.Running;

        }


    }
}
