/*
 * Hero FSM state for the ritual. On entry it sets the brain's isWorking flag and plays the ritual
 * animation, keeps replaying that animation each update, and on exit clears the flag. The
 * constructor takes its references from the FSM and binds the three handlers.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class RitualState : HeroStateBase
{
	private Brain brain;

	private FSM fsm;

	private HeroManager heroManager;

	private BehaviorDesigner.Runtime.BehaviorTree behaviorTree;

	private float timer = 1f;

	public RitualState(FSM a)
	{
		fsm = a;
		heroManager = a.heroManager;
		brain = a.brain;
		behaviorTree = heroManager.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
		Bind(EnterRitual, UpdateRitual, ExitRitual);
	}

	public void EnterRitual()
	{
		Debug.Log(Strings.StringTable.efw());
		brain.isWorking = true;
		heroManager.AnimatorHelp.Play(Strings.StringTable.clb());
	}

	public void UpdateRitual()
	{
		heroManager.AnimatorHelp.Play(Strings.StringTable.clb());
		// The timer counts down from 1 and restarts at 1 on reaching zero; it is also set back to
		// 1 on exit.
		timer -= Time.deltaTime;
		if (timer <= 0f)
		{
			timer = 1f;
		}
	}

	public void ExitRitual()
	{
		Debug.Log(Strings.StringTable.efy());
		brain.isWorking = false;
		timer = 1f;
	}
}
