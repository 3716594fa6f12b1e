/*
 * Runs a hero's fight against one captured target as a per-frame loop of three phases: approach
 * (MoveTo), try an ability (TryAttack), then wait out a cooldown (WaitAttack) before approaching
 * again. The constructor hands BeginChase, UpdateCombat and ExitCombat to Bind. UpdateCombat
 * checks the target, then dispatches on the phase field. The phase routines share the captured
 * target, a 3-second approach budget and the cooldown timestamps. Many failure paths leave the
 * loop by calling fsm.SetCurrentState with the patrol behavior.
 */
using Strings;
using UnityEngine;

public class HeroCombatState : HeroStateBase
{
    private Brain brain;
    private FSM fsm;
    private HeroManager heroManager;
    /// <summary>
    /// Copied from heroManager.target only in BeginChase. Later changes to heroManager.target do
    /// not update it, although UpdateCombat and WaitAttack still test heroManager.target for null.
    /// </summary>
    private GameObject waitingAttackTarget;
    private CombatPhase state = CombatPhase.MoveTo;
    /// <summary>
    /// Approach budget in seconds. MoveTo counts it down each frame and switches to patrol when it
    /// reaches zero. BeginChase and the end of each cooldown reset it to 3.
    /// </summary>
    private float time = 3f;
    /// <summary>
    /// Seconds accumulated while a range, point_magic, point_range or Summon hero is closer than 50
    /// to the target. MoveTo resets it whenever the hero is back at or beyond attack range.
    /// </summary>
    private float searchOtherTargetTime;
    /// <summary>
    /// Set on the first frame inside the close zone, so searchOtherTargetTime is zeroed only once
    /// per stay in that zone.
    /// </summary>
    private bool stopTime;
    private float attackStartTime;
    /// <summary>
    /// Cooldown length taken from a speed value in TryAttack. WaitAttack compares attackStartTime
    /// plus this value against Time.time.
    /// </summary>
    private float attackWaitTime;
    /// <summary>
    /// +1 when the target's x is greater than the hero's, otherwise -1. MoveTo multiplies it into
    /// the horizontal velocity.
    /// </summary>
    private int moveToDir = 1;
    /// <summary>
    /// Accumulates frame time for shield heroes, so the monster scan in UpdateCombat runs once
    /// every 2 seconds rather than every frame.
    /// </summary>
    private float shieldScanTimer;
    private const float searchOtherTargetCD = 2f;
    /// <summary>
    /// Starts true and is reset to true in BeginChase, so a shield hero is not dropped to patrol
    /// before its first scan has run.
    /// </summary>
    private bool monsterInView = true;

    private enum CombatPhase
    {
        MoveTo,
        Attack,
        Wait
    }

    public void BeginChase()
    {
        this.brain.isWorking = true;
        // 1 << 8 is 256, a mask holding only layer index 8. It replaces whatever excludeLayers
        // mask the collider had.
        this.heroManager.GetComponent<CapsuleCollider>().excludeLayers = 1 << 8;
        this.waitingAttackTarget = this.heroManager.target;
        this.state = CombatPhase.MoveTo;
        this.time = 3f;
        this.searchOtherTargetTime = 0f;
        this.stopTime = false;
        this.shieldScanTimer = 0f;
        this.monsterInView = true;
    }

    public HeroCombatState(FSM fsm)
    {
        this.fsm = fsm;
        this.heroManager = fsm.heroManager;
        this.brain = fsm.brain;
        // The three handlers are passed to Bind in this order: BeginChase, UpdateCombat,
        // ExitCombat.
        Bind(BeginChase, UpdateCombat, ExitCombat);
    }

    /// <summary>
    /// Picks the routine for heroManager.attackType. If no case matches, flag stays false. Any
    /// false result sends the hero to patrol instead of back to MoveTo, so an out-of-range attempt
    /// ends the chase.
    /// </summary>
    private void TryAttack()
    {
        bool flag = false;
        switch (this.heroManager.attackType)
        {
            case AbilityKind.melee:
                flag = TryHit();
                break;
            case AbilityKind.range:
                flag = RangeAttack();
                break;
            case AbilityKind.point_magic:
                flag = PointMagicProcess();
                break;
            case AbilityKind.Summon:
                flag = SummonProcess();
                break;
            case AbilityKind.shield:
                flag = ShieldProcess();
                break;
            case AbilityKind.heal:
                flag = HealProcess();
                break;
            case AbilityKind.point_range:
                flag = RangeAttack();
                break;
        }

        if (flag)
        {
            this.state = CombatPhase.Wait;
            this.attackStartTime = Time.time;
            // Guards the division below. Example: a speed value of 2 gives a 0.5 s wait. A value
            // of 0 falls back to a 1 s wait.
            if (this.heroManager.heroUnit.GetSpeedValue(StringTable.GetString294()) == 0f)
            {
                this.attackWaitTime = 1f;
                return;
            }
            this.attackWaitTime = 1f / this.heroManager.heroUnit.GetSpeedValue(StringTable.GetString294());
            return;
        }
        this.fsm.SetCurrentState(NpcBehavior.patrol);
    }

    /// <summary>
    /// Returns false for a null target in every case. The animator-state test only decides whether
    /// the log line is written.
    /// </summary>
    private bool TryHit()
    {
        GameObject gameObject = this.waitingAttackTarget;
        if (gameObject == null)
        {
            string text = this.heroManager.AnimatorHelp.GetCurStateString();
            if (text.Contains(StringTable.StringAt1340()) || text.Contains(StringTable.StringAt1341()) || text.Contains(StringTable.StringAt1342()))
            {
                return false;
            }
            Debug.Log(StringTable.StringAt1343());
            return false;
        }
        else
        {
            if (!TargetUnitCheck())
            {
                return false;
            }
            // Projects the target onto the hero's z, so only the x offset matters for distance and
            // facing.
            Vector3 login = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, this.heroManager.transform.position.z);
            FlipNpcJustOnce(login);
            // Range test shared by every routine: |heroX − targetX| − targetRadius + 4 <
            // attackRange. Example: hero x 0, target x 10, radius 1 gives 13. That attacks with
            // attackRange 15 but not with 12.
            if (Vector3.Distance(new Vector3(this.heroManager.transform.position.x, 0f, 0f), new Vector3(login.x, 0f, 0f)) - gameObject.GetComponent<CapsuleCollider>().radius + 4f < this.heroManager.heroUnit.attackRange)
            {
                if (this.heroManager.attackType == AbilityKind.melee)
                {
                    this.heroManager.StartMeleeAttack();
                    return true;
                }
                Debug.LogError(StringTable.StringAt1348());
                return false;
            }
            return false;
        }
    }

    private bool RangeAttack()
    {
        if (this.waitingAttackTarget == null)
        {
            Debug.Log(StringTable.StringAt1343());
            return false;
        }
        if (!TargetUnitCheck())
        {
            return false;
        }
        Vector3 vector = new Vector3(this.waitingAttackTarget.transform.position.x, this.waitingAttackTarget.transform.position.y, this.heroManager.transform.position.z);
        FlipNpcJustOnce(vector);
        if (Vector3.Distance(new Vector3(this.heroManager.transform.position.x, 0f, 0f), new Vector3(vector.x, 0f, 0f)) - this.waitingAttackTarget.GetComponent<CapsuleCollider>().radius + 4f < this.heroManager.heroUnit.attackRange)
        {
            // Serves both range and point_range heroes, since TryAttack routes both here.
            if (this.heroManager.attackType == AbilityKind.range || this.heroManager.attackType == AbilityKind.point_range)
            {
                this.heroManager.StartRangedAttack();
                return true;
            }
            // Unlike TryHit, a type mismatch here still returns true, so TryAttack moves into the
            // Wait phase.
            Debug.Log(StringTable.StringAt1348());
            return true;
        }
        return false;
    }

    private bool PointMagicProcess()
    {
        if (this.waitingAttackTarget == null)
        {
            Debug.Log(StringTable.StringAt1343());
            return false;
        }
        if (!TargetUnitCheck())
        {
            return false;
        }
        Vector3 vector = new Vector3(this.waitingAttackTarget.transform.position.x, this.waitingAttackTarget.transform.position.y, this.heroManager.transform.position.z);
        FlipNpcJustOnce(vector);
        if (Vector3.Distance(new Vector3(this.heroManager.transform.position.x, 0f, 0f), new Vector3(vector.x, 0f, 0f)) - this.waitingAttackTarget.GetComponent<CapsuleCollider>().radius + 4f < this.heroManager.heroUnit.attackRange)
        {
            if (this.heroManager.attackType == AbilityKind.point_magic)
            {
                this.heroManager.StartMagicAttack();
                return true;
            }
            Debug.Log(StringTable.StringAt1348());
            return true;
        }
        return false;
    }

    private bool SummonProcess()
    {
        if (this.waitingAttackTarget == null)
        {
            Debug.Log(StringTable.StringAt1343());
            return false;
        }
        if (!TargetUnitCheck())
        {
            return false;
        }
        Vector3 vector = new Vector3(this.waitingAttackTarget.transform.position.x, this.waitingAttackTarget.transform.position.y, this.heroManager.transform.position.z);
        FlipNpcJustOnce(vector);
        float num = Vector3.Distance(new Vector3(this.heroManager.transform.position.x, 0f, 0f), new Vector3(vector.x, 0f, 0f)) - this.waitingAttackTarget.GetComponent<CapsuleCollider>().radius + 4f;
        // Inside 50, a Summon hero returns true without summoning, so TryAttack starts a cooldown
        // instead of ending the chase.
        if (this.heroManager.attackType == AbilityKind.Summon && num < 50f)
        {
            Debug.Log(num);
            return true;
        }
        if (num < this.heroManager.heroUnit.attackRange)
        {
            if (this.heroManager.attackType == AbilityKind.Summon)
            {
                // Summons only below the cap summon_limit plus GetSummonLevelValue. Example: a
                // limit of 2 and a level value of 1 stop at 3 minions. At the cap it still returns
                // true, so the hero waits rather than patrols.
                if (this.heroManager.minions.Count < this.heroManager.GetComponent<HeroAction>().summon_limit + this.heroManager.heroUnit.GetSummonLevelValue())
                {
                    this.heroManager.StartSummonAttack();
                }
                return true;
            }
            Debug.Log(StringTable.StringAt1348());
            return true;
        }
        return false;
    }

    private bool ShieldProcess()
    {
        if (this.waitingAttackTarget == null)
        {
            Debug.Log(StringTable.StringAt1343());
            return false;
        }
        // monsterInView comes from the periodic scan in UpdateCombat. When it is false, the hero
        // clears its target and switches to patrol, unless patrol is already the current state.
        if (!this.monsterInView)
        {
            this.heroManager.target = null;
            if (this.fsm.currentState != this.fsm.states[NpcBehavior.patrol])
            {
                this.fsm.SetCurrentState(NpcBehavior.patrol);
            }
            return false;
        }
        if (!ShieldTargetCheck())
        {
            return false;
        }
        Vector3 vector = new Vector3(this.waitingAttackTarget.transform.position.x, this.waitingAttackTarget.transform.position.y, this.heroManager.transform.position.z);
        FlipNpcJustOnce(vector);
        if (Vector3.Distance(new Vector3(this.heroManager.transform.position.x, 0f, 0f), new Vector3(vector.x, 0f, 0f)) - this.waitingAttackTarget.GetComponent<CapsuleCollider>().radius + 4f < this.heroManager.heroUnit.attackRange)
        {
            if (this.heroManager.attackType == AbilityKind.shield)
            {
                this.heroManager.StartShieldAttack();
                return true;
            }
            Debug.LogError(StringTable.StringAt1348());
            return false;
        }
        return false;
    }

    private bool HealProcess()
    {
        if (this.waitingAttackTarget == null)
        {
            Debug.Log(StringTable.StringAt1343());
            return false;
        }
        if (!HealTargetCheck())
        {
            return false;
        }
        Vector3 vector = new Vector3(this.waitingAttackTarget.transform.position.x, this.waitingAttackTarget.transform.position.y, this.heroManager.transform.position.z);
        FlipNpcJustOnce(vector);
        if (Vector3.Distance(new Vector3(this.heroManager.transform.position.x, 0f, 0f), new Vector3(vector.x, 0f, 0f)) - this.waitingAttackTarget.GetComponent<CapsuleCollider>().radius + 4f < this.heroManager.heroUnit.attackRange)
        {
            if (this.heroManager.attackType == AbilityKind.heal)
            {
                this.heroManager.StartMeleeAttack();
                return true;
            }
            Debug.LogError(StringTable.StringAt1348());
            return false;
        }
        return false;
    }

    public void ExitCombat()
    {
        this.brain.isWorking = false;
    }

    public void UpdateCombat()
    {
        // Only shield heroes scan. monsterInView keeps its last value between the 2-second scans.
        if (this.heroManager.attackType == AbilityKind.shield)
        {
            this.shieldScanTimer += Time.deltaTime;
            if (this.shieldScanTimer >= 2f)
            {
                this.shieldScanTimer = 0f;
                // Any collider within patrolView whose object has the compared tag and a
                // MonsterManager that is not grabbed, dead or slave sets the flag. The loop stops
                // at the first match.
                Collider[] array = Physics.OverlapSphere(this.heroManager.transform.position, this.heroManager.heroUnit.patrolView);
                bool flag = false;
                for (int i = 0; i < array.Length; i++)
                {
                    if (array[i].gameObject.CompareTag(StringTable.StringAt1201()))
                    {
                        MonsterManager component = array[i].gameObject.GetComponent<MonsterManager>();
                        if (component != null && !component.isGrab && !component.monsterUnit.isDead && !component.monsterUnit.isSlave)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                this.monsterInView = flag;
            }
        }
        // Checked before every phase dispatch. A cleared heroManager.target ends combat even
        // though the captured waitingAttackTarget may still exist.
        if (this.heroManager.target == null)
        {
            this.fsm.SetCurrentState(NpcBehavior.patrol);
            return;
        }
        switch (this.state)
        {
            case CombatPhase.MoveTo:
                this.MoveTo();
                return;
            case CombatPhase.Attack:
                TryAttack();
                return;
            case CombatPhase.Wait:
                WaitAttack();
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// Rejects monsters in the grab state or dead, and heroes that are in a house or dead. An
    /// object with neither component passes.
    /// </summary>
    private bool ShieldTargetCheck()
    {
        if (this.waitingAttackTarget.TryGetComponent(out MonsterManager monsterManager))
        {
            if (monsterManager.fsm.currentState == monsterManager.fsm.states[MonsterState.grab])
            {
                return false;
            }
            if (monsterManager.monsterUnit.isDead)
            {
                return false;
            }
        }
        if (this.waitingAttackTarget.TryGetComponent(out HeroManager heroManager))
        {
            if (heroManager.heroUnit.isInHouse)
            {
                return false;
            }
            if (heroManager.heroUnit.isDead)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Rejects grabbed or dead monsters. A hero target is rejected when in a house or when hp is at
    /// or above the value GetSpeedValue returns for the looked-up key. Unlike ShieldTargetCheck, a
    /// dead hero is not rejected here.
    /// </summary>
    private bool TargetUnitCheck()
    {
        if (this.waitingAttackTarget.TryGetComponent(out MonsterManager monsterManager))
        {
            if (monsterManager.fsm.currentState == monsterManager.fsm.states[MonsterState.grab])
            {
                return false;
            }
            if (monsterManager.monsterUnit.isDead)
            {
                return false;
            }
        }
        if (this.waitingAttackTarget.TryGetComponent(out HeroManager heroManager))
        {
            if (heroManager.heroUnit.isInHouse)
            {
                return false;
            }
            if (heroManager.heroUnit.hp >= heroManager.heroUnit.GetSpeedValue(StringTable.StringAt761()))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same as TargetUnitCheck, except the hp test applies only when this hero's own attackType is
    /// heal.
    /// </summary>
    private bool HealTargetCheck()
    {
        if (this.waitingAttackTarget.TryGetComponent(out MonsterManager monsterManager))
        {
            if (monsterManager.fsm.currentState == monsterManager.fsm.states[MonsterState.grab])
            {
                return false;
            }
            if (monsterManager.monsterUnit.isDead)
            {
                return false;
            }
        }
        if (this.waitingAttackTarget.TryGetComponent(out HeroManager heroManager))
        {
            if (heroManager.heroUnit.isInHouse)
            {
                return false;
            }
            if (this.heroManager.attackType == AbilityKind.heal && heroManager.heroUnit.hp >= heroManager.heroUnit.GetSpeedValue(StringTable.StringAt761()))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Runs each frame during the cooldown. It first re-checks hero targets, so an unreachable or
    /// finished target ends the chase without waiting out the full cooldown.
    /// </summary>
    private void WaitAttack()
    {
        if (this.heroManager.target == null)
        {
            this.fsm.SetCurrentState(NpcBehavior.patrol);
            return;
        }
        if (this.waitingAttackTarget.TryGetComponent(out HeroManager heroManager))
        {
            if (heroManager.heroUnit.isInHouse)
            {
                this.fsm.SetCurrentState(NpcBehavior.patrol);
                return;
            }
            if (this.heroManager.attackType == AbilityKind.heal && heroManager.heroUnit.hp >= heroManager.heroUnit.GetSpeedValue(StringTable.StringAt761()))
            {
                this.fsm.SetCurrentState(NpcBehavior.patrol);
                return;
            }
            if (this.heroManager.attackType == AbilityKind.shield && heroManager.heroUnit.isDead)
            {
                Debug.Log(StringTable.StringAt1962() + this.waitingAttackTarget.name + StringTable.StringAt1420());
                this.fsm.SetCurrentState(NpcBehavior.patrol);
                return;
            }
        }
        // Strict comparison. Example: a start of 10 s with a 0.5 s wait returns to MoveTo on the
        // first frame after 10.5 s. The reset gives each approach a fresh 3-second budget.
        if (this.attackStartTime + this.attackWaitTime < Time.time)
        {
            this.state = CombatPhase.MoveTo;
            this.time = 3f;
            this.searchOtherTargetTime = 0f;
            this.stopTime = false;
        }
    }

    /// <summary>
    /// Measures the same distance as the attack routines. It switches to Attack when in range,
    /// backs off when a ranged-type hero is closer than 50, and otherwise walks toward the target.
    /// </summary>
    private void MoveTo()
    {
        if (this.waitingAttackTarget == null)
        {
            this.fsm.SetCurrentState(NpcBehavior.patrol);
            return;
        }
        this.time -= Time.deltaTime;
        if (this.time <= 0f)
        {
            this.fsm.SetCurrentState(NpcBehavior.patrol);
            return;
        }
        Vector3 vector = new Vector3(this.waitingAttackTarget.transform.position.x, this.waitingAttackTarget.transform.position.y, this.heroManager.transform.position.z);
        float val = Vector3.Distance(new Vector3(this.heroManager.transform.position.x, 0f, 0f), new Vector3(vector.x, 0f, 0f)) - this.waitingAttackTarget.GetComponent<CapsuleCollider>().radius + 4f;
        if (val < this.heroManager.heroUnit.attackRange)
        {
            // Enters Attack when in range, unless the hero is range, point_magic, point_range or
            // Summon and closer than 50. Those heroes fall through to the back-off branch.
            if ((this.heroManager.attackType != AbilityKind.range && this.heroManager.attackType != AbilityKind.point_magic && this.heroManager.attackType != AbilityKind.point_range && this.heroManager.attackType != AbilityKind.Summon) || !(val < 50f))
            {
                FlipNpcJustOnce(vector);
                this.state = CombatPhase.Attack;
                return;
            }
        }
        if (this.waitingAttackTarget.transform.position.x > this.heroManager.transform.position.x)
        {
            this.moveToDir = 1;
        }
        else
        {
            this.moveToDir = -1;
        }
        // Back-off branch. Only range and point_magic heroes can attack from here, after 1 s in
        // the zone and while in range. point_range and Summon heroes keep backing off until they
        // pass 50 or the 3-second budget runs out.
        if ((this.heroManager.attackType == AbilityKind.range || this.heroManager.attackType == AbilityKind.point_magic || this.heroManager.attackType == AbilityKind.point_range || this.heroManager.attackType == AbilityKind.Summon) && val < 50f)
        {
            if (!this.stopTime)
            {
                this.stopTime = true;
                this.searchOtherTargetTime = 0f;
            }
            this.searchOtherTargetTime += Time.deltaTime;
            if ((this.heroManager.attackType == AbilityKind.point_magic || this.heroManager.attackType == AbilityKind.range) && this.searchOtherTargetTime >= 1f && val < this.heroManager.heroUnit.attackRange)
            {
                FlipNpcJustOnce(vector);
                this.state = CombatPhase.Attack;
                return;
            }
            // Velocity is written only while knockbackVelocity is zero, so an active knockback is
            // not overwritten. Example: speed 1 and fixedDeltaTime 0.02 give an x speed of 16,
            // away from the target because moveToDir is negated.
            if (this.heroManager.knockbackVelocity.magnitude == 0f)
            {
                this.heroManager.GetComponent<Rigidbody>().velocity = new Vector3(-this.moveToDir * this.heroManager.heroUnit.GetSpeedValue(StringTable.GetString293()) * Time.fixedDeltaTime * 800f, this.heroManager.GetComponent<Rigidbody>().velocity.y, 0f);
            }
            this.heroManager.AnimatorHelp.ChangeAni(StringTable.StringAt1449());
            // Scale is the reverse of FlipNpcJustOnce, so the hero faces away from the target
            // while backing off.
            if (this.heroManager.transform.position.x < vector.x)
            {
                this.heroManager.transform.Find(StringTable.StringAt1298()).localScale = new Vector3(-1f, 1f, 1f);
                return;
            }
            this.heroManager.transform.Find(StringTable.StringAt1298()).localScale = new Vector3(1f, 1f, 1f);
            return;
        }
        // Reached only when val is at least attackRange, since every in-range case above has
        // already returned. It leaves the close zone state and walks toward the target.
        if (val >= this.heroManager.heroUnit.attackRange)
        {
            this.stopTime = false;
            this.searchOtherTargetTime = 0f;
            if (this.heroManager.knockbackVelocity.magnitude == 0f)
            {
                this.heroManager.GetComponent<Rigidbody>().velocity = new Vector3(this.moveToDir * this.heroManager.heroUnit.GetSpeedValue(StringTable.GetString293()) * Time.fixedDeltaTime * 800f, this.heroManager.GetComponent<Rigidbody>().velocity.y, 0f);
            }
            this.heroManager.AnimatorHelp.ChangeAni(StringTable.StringAt1449());
            FlipNpcJustOnce(vector);
        }
    }

    /// <summary>
    /// Sets the named child's x scale to 1 when the target is to the right, and to -1 when it is to
    /// the left or at the same x. The scale is written on every call.
    /// </summary>
    private void FlipNpcJustOnce(Vector3 targetPos)
    {
        if (this.heroManager.transform.position.x < targetPos.x)
        {
            this.heroManager.transform.Find(StringTable.StringAt1298()).localScale = new Vector3(1f, 1f, 1f);
            return;
        }
        this.heroManager.transform.Find(StringTable.StringAt1298()).localScale = new Vector3(-1f, 1f, 1f);
    }
}
