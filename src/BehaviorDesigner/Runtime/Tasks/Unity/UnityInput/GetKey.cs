/*
 * Action that samples whether one keyboard key is being held and writes the answer into a shared
 * bool. The key is a plain KeyCode field rather than a shared variable, so it is fixed for each
 * task instance. Each OnUpdate calls Input.GetKey once and always returns Success.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Unity.UnityInput
{
	[NotObfuscatedCauseAttribute("Class: Because of some type skipping settings.")]
	[NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
	[NotObfuscatedCauseAttribute("Namespace: Because of some type skipping settings.")]
	[NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
	[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
	[TaskDescription("Stores the pressed state of the specified key.")]
	[TaskCategory("Unity/Input")]
	public class GetKey : Action
	{
		/// <summary>
		/// Key to poll. It is set to KeyCode.None after a reset.
		/// </summary>
		[Tooltip("The key to test.")]
		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public KeyCode key;

		[RequiredField]
		[Tooltip("The stored result")]
		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public SharedBool storeResult;

		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public override void OnReset()
		{
			key = KeyCode.None;
			// Converts false into a new shared bool, dropping any binding to a tree variable.
			storeResult = false;
		}

		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public override TaskStatus OnUpdate()
		{
			// Input.GetKey stays true for every frame the key is down, so the stored flag follows
			// the key's held state tick by tick.
			storeResult.Value = Input.GetKey(key);
			return TaskStatus.Success;
		}
	}
}
