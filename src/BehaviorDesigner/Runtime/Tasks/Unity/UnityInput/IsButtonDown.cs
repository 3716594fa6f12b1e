/*
 * Condition that succeeds only on the frame a named input-manager button goes down.
 * Input.GetButtonDown is true for that single frame. A button held across many frames therefore
 * yields Success once, then Failure until it is released and pressed again. The task keeps no
 * state of its own.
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
	[TaskDescription("Returns success when the specified button is pressed.")]
	[TaskCategory("Unity/Input")]
	public class IsButtonDown : Conditional
	{
		/// <summary>
		/// Virtual button name from Unity's input settings, read from the shared variable on every
		/// tick.
		/// </summary>
		[Tooltip("The name of the button")]
		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public SharedString buttonName;

		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public override TaskStatus OnUpdate()
		{
			// The press edge lasts one frame. If the tree does not tick this task in that frame,
			// the press is missed.
			if (!Input.GetButtonDown(buttonName.Value))
			{
				return TaskStatus.Failure;
			}
			return TaskStatus.Success;
		}

		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public override void OnReset()
		{
			buttonName = string.Empty;
		}
	}
}
