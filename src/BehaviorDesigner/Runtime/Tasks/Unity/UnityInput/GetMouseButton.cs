/*
 * Action that stores whether a mouse button is currently held into a shared bool. The button is
 * chosen by a shared integer index, so the tree can change which button it watches at run time.
 * OnUpdate reads that index, calls Input.GetMouseButton and returns Success in every case.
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
	[TaskDescription("Stores the state of the specified mouse button.")]
	[TaskCategory("Unity/Input")]
	public class GetMouseButton : Action
	{
		/// <summary>
		/// Uses Unity's mouse index: 0 is the primary (left) button, 1 the secondary (right) and 2
		/// the middle button.
		/// </summary>
		[Tooltip("The index of the button")]
		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public SharedInt buttonIndex;

		[RequiredField]
		[Tooltip("The stored result")]
		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public SharedBool storeResult;

		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public override void OnReset()
		{
			// Resets to index 0, the primary button, and clears the stored flag to false.
			buttonIndex = 0;
			storeResult = false;
		}

		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public override TaskStatus OnUpdate()
		{
			// This is true for each frame the button is held, so repeated ticks keep the stored
			// flag true until the button is released.
			storeResult.Value = Input.GetMouseButton(buttonIndex.Value);
			return TaskStatus.Success;
		}
	}
}
