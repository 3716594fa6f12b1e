/*
 * Condition that succeeds only in the frame a given key is released, using Input.GetKeyUp on a
 * fixed KeyCode. Every other frame returns Failure, whether the key is held or idle.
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
	[TaskDescription("Returns success when the specified key is released.")]
	[TaskCategory("Unity/Input")]
	public class IsKeyUp : Conditional
	{
		/// <summary>
		/// Key to watch. It starts as KeyCode.None and returns to it on reset.
		/// </summary>
		[Tooltip("The key to test")]
		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public KeyCode key = KeyCode.None;

		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public override void OnReset()
		{
			key = KeyCode.None;
		}

		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public override TaskStatus OnUpdate()
		{
			// The release edge lasts one frame, so a parent that ticks this task only occasionally
			// can miss it.
			if (!Input.GetKeyUp(key))
			{
				return TaskStatus.Failure;
			}
			return TaskStatus.Success;
		}
	}
}
