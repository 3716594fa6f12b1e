/*
 * Action that copies the held state of a named input-manager button into a shared bool every time
 * it runs. It never fails or waits: each OnUpdate samples Input.GetButton once and returns
 * Success. Downstream tasks therefore read the value from storeResult, not from this task's
 * status.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace BehaviorDesigner.Runtime.Tasks.Unity.UnityInput
{
	[NotObfuscatedCauseAttribute("Class: Because of some type skipping settings.")]
	[NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
	[NotObfuscatedCauseAttribute("Namespace: Because of some type skipping settings.")]
	[NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
	[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
	[TaskDescription("Stores the state of the specified button.")]
	[TaskCategory("Unity/Input")]
	public class GetButton : Action
	{
		/// <summary>
		/// Name of the virtual button as defined in Unity's input settings, read from the shared
		/// variable on every tick.
		/// </summary>
		[Tooltip("The name of the button")]
		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public SharedString buttonName;

		/// <summary>
		/// Receives the result. RequiredField marks it as needing a binding, because OnUpdate
		/// writes through its Value.
		/// </summary>
		[RequiredField]
		[Tooltip("The stored result")]
		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public SharedBool storeResult;

		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public override TaskStatus OnUpdate()
		{
			// This is true on every frame the button is held, not just the frame it went down. A
			// running tree keeps seeing true for as long as the button stays pressed.
			storeResult.Value = Input.GetButton(buttonName.Value);
			return TaskStatus.Success;
		}

		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public override void OnReset()
		{
			// Both literals convert implicitly into shared variables holding an empty name and
			// false. This replaces any earlier binding to tree variables.
			buttonName = string.Empty;
			storeResult = false;
		}
	}
}
