/*
 * Drives a monster's timed retreat. On entry it reads the flee duration from a buff on the
 * monster's unit. It then picks a point 500 units away along x from the monster's target, or from
 * the altar if there is none, and keeps that point inside the two walls. Each update counts the
 * duration down and pushes the rigidbody toward the point. When time runs out it clears the target
 * and moves the FSM to patrol.
 */
using System;
using UnityEngine;

public class MonsterFleeState : HeroStateBase
{
    private MonsterBrain brain;
    private MonsterFSM FSM;
    private MonsterManager monster;

    private Vector3 _fleeTarget;
    private float _ammount;
    private Vector3 _dirToTower;

    public void EnterFlee()
    {
        // Set before the guard below, so the brain is marked working even when a dead or missing
        // unit makes entry return early.
        brain.isWorking = true;
        if (monster == null || monster.monsterUnit == null || monster.monsterUnit.isDead)
            return;
        Buff b = monster.monsterUnit.GetBuffOrNull(Strings.StringTable.GetString201());
        if (b == null)
        {
            Debug.LogError("<color=#ffff00>找不到对应buff，默认已到：</color>" + monster.monsterUnit.id + Strings.StringTable.CachedString3175());
            // Without the buff the flee lasts a fixed 3 seconds of game time, counted down in
            // UpdateRunMovement.
            _ammount = 3;
        }
        else
        {
            _ammount = b.duration;
        }

        if (monster.target != null)
            _dirToTower = monster.transform.position - monster.target.transform.position;
        else
            _dirToTower = monster.transform.position - TownMng.Instance.altar.transform.position;

        // Zeroing y and z keeps the flight on the x axis. If the monster and the reference point
        // share an x position, the normalized vector is zero and the flee point is the monster's
        // own position.
        _dirToTower.y = 0;
        _dirToTower.z = 0;
        _dirToTower.Normalize();
        Vector3 fleeTarget = monster.transform.position + _dirToTower * 500;
        // A point beyond either wall is pulled back inside by 50 to 399 units, because integer
        // Random.Range excludes its upper bound.
        if (fleeTarget.x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x)
        {
            fleeTarget.x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x +
                           UnityEngine.Random.Range(50, 400);
        }

        if (fleeTarget.x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x)
        {
            fleeTarget.x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x -
                           UnityEngine.Random.Range(50, 400);
        }

        _fleeTarget = fleeTarget;
        monster.AnimatorHelp.SetAnimation(CONSTANTS.RunAnimationName);
    }

    public void ExitFlee()
    {
        brain.isWorking = false;
        _ammount = 0;
    }

    int dir = -1;

    public MonsterFleeState(MonsterFSM FSM)
    {
        this.FSM = FSM;
        this.monster = FSM.monsterManager;
        this.brain = FSM.brain;
        Bind(EnterFlee, UpdateRunMovement, ExitFlee);
    }

    public void UpdateRunMovement()
    {
        if (monster.monsterUnit.isDead)
            return;
        _ammount -= Time.deltaTime;
        if (_ammount <= 0)
        {
            if (monster.target != null)
                monster.target = null;

            FSM.TransitionToState(MonsterState.patrol);
            return;
        }

        // There is no arrival check: the direction is re-chosen each frame toward _fleeTarget.x,
        // so only the timer ends the state.
        if (_fleeTarget.x > monster.transform.position.x)
        {
            dir = 1;
            monster.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            dir = -1;
            monster.transform.localScale = new Vector3(-1, 1, 1);
        }

        // Example: a scaled stat of 2 and a fixed step of 0.02 give 2 × 0.02 × 450 = 18 units per
        // second on x. The current y velocity is carried over unchanged.
        monster.GetComponent<Rigidbody>().velocity = new Vector3(dir * monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450, monster.GetComponent<Rigidbody>().velocity.y, 0);
        monster.AnimatorHelp.SetAnimation(CONSTANTS.RunAnimationName);
    }
}
