using OPS.Obfuscator.Attribute;
using UnityEngine;

[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class IdleState2 : HeroStateBase
{
	private Brain brain;

	private FSM fsm;

	private HeroManager heroManager;

	private BehaviorDesigner.Runtime.BehaviorTree behaviorTree;

	private float timer = 1f;

	public IdleState2(FSM a)
	{
		fsm = a;
		heroManager = a.heroManager;
		brain = a.brain;
		behaviorTree = heroManager.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
		Bind(EnterMove, UpdateMove, ExitWait);
	}

	public void EnterMove()
	{
		Debug.Log(Strings.StringTable.efw());
		brain.isWorking = true;
		heroManager.AnimatorHelp.dqz(Strings.StringTable.clb());
	}

	public void UpdateMove()
	{
		heroManager.AnimatorHelp.dqz(Strings.StringTable.clb());
		timer -= Time.deltaTime;
		if (timer <= 0f)
		{
			timer = 1f;
		}
	}

	public void ExitWait()
	{
		Debug.Log(Strings.StringTable.efy());
		brain.isWorking = false;
		timer = 1f;
	}
}
