/*
 * Runs a monster's short sideways dash in MonsterFSM. On entry it picks a random left or right
 * direction and a time limit set by the monster's kind. Every update then faces that way, drives
 * the rigidbody horizontally at a multiple of the move-speed stat and plays an animation. When
 * time runs out or the target captured on entry is gone, it clears the monster's target, resets
 * the collider's excluded layers and returns to patrol.
 */
using UnityEngine;

/// <summary>
/// 怪物追击状态：在限定时间内朝随机方向冲刺，超时或失去目标后回到巡逻
/// </summary>
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class MonsterEscapeState : HeroStateBase
{
    private MonsterBrain brain;
    private MonsterFSM fsm;
    private MonsterManager monster;
    private GameObject target;
    private float dashSpeed;
    private float dashTimer = 1.5f;
    private int direction = 1;

    public MonsterEscapeState(MonsterFSM fsm)
    {
        this.fsm = fsm;
        monster = fsm.monsterManager;
        brain = fsm.brain;
        Bind(StartEscape, UpdateEscape, StopWorking);
    }

    public void StopWorking()
    {
        brain.isWorking = false;
        dashTimer = 1.5f;
    }

    public void StartEscape()
    {
        brain.isWorking = true;
        target = monster.target;
        // A thief that is a slave dashes for 0.2 s, a fox for 0.8 s, and any other monster for 1.5
        // s.
        if (monster.monsterType == MonsterKind.theif && monster.GetComponent<MonsterTheif>() != null && monster.GetComponent<MonsterTheif>().monsterUnit.isSlave)
            dashTimer = 0.2f;
        else if (monster.monsterType == MonsterKind.fox)
            dashTimer = 0.8f;
        else
            dashTimer = 1.5f;
        dashSpeed = monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293());
        direction = (double) Random.value >= 0.5 ? 1 : -1;
        // Without a target the state only logs; the first update then finds null and leaves for
        // patrol. Unity's null check also counts a destroyed target as null.
        if ((UnityEngine.Object) target != (UnityEngine.Object) null)
            return;
        Debug.Log((object) Strings.StringTable.caa());
    }

    private void RestoreCollisionLayers()
    {
        MonsterTheif component = this.monster.GetComponent<MonsterTheif>();
        // A thief that is a slave or dead keeps the dashing mask 768; every other monster goes
        // back to 512.
        if ((UnityEngine.Object) component != (UnityEngine.Object) null && component.monsterUnit != null && (component.monsterUnit.isSlave || component.monsterUnit.isDead))
            monster.GetComponent<CapsuleCollider>().excludeLayers = (LayerMask) 768;
        else if (this.monster.monsterType == MonsterKind.fox || this.monster.monsterType == MonsterKind.theif)
            this.monster.GetComponent<CapsuleCollider>().excludeLayers = (LayerMask) 512;
        else
            this.monster.GetComponent<CapsuleCollider>().excludeLayers = (LayerMask) 512;
    }

    public void UpdateEscape()
    {
        // A dead monster stays in this state with its timer frozen until something else changes
        // the state.
        if (monster.monsterUnit.isDead)
            return;
        if (target == null)
        {
            monster.target = null;
            this.RestoreCollisionLayers();
            fsm.SetState(MonsterState.patrol);
        }
        else
        {
            dashTimer -= Time.deltaTime;
            if (dashTimer <= 0f)
            {
                monster.target = null;
                target = null;
                this.RestoreCollisionLayers();
                fsm.SetState(MonsterState.patrol);
            }
            else
            {
                this.monster.GetComponent<CapsuleCollider>().excludeLayers = (LayerMask) 768;
                this.monster.transform.localScale = new Vector3((float) (direction > 0 ? 1 : -1), 1f, 1f);
                // Example: move speed 2, direction -1 and fixed step 0.02 give x = -1 × 2 × 1.7 ×
                // 0.02 × 800 = -54.4. Vertical velocity is kept and z is zeroed.
                this.monster.GetComponent<Rigidbody>().velocity = new Vector3(direction * monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * 1.7f * Time.fixedDeltaTime * 800f, this.monster.GetComponent<Rigidbody>().velocity.y, 0.0f);
                monster.AnimatorHelp.Play(Strings.StringTable.btx());
            }
        }
    }
}
