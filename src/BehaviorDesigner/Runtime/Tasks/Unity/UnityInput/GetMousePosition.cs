/*
 * Action that copies the current pointer position into a shared Vector3 each time it runs and
 * always reports Success. Other tasks read the position from the shared variable.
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
	[TaskDescription("Stores the mouse position.")]
	[TaskCategory("Unity/Input")]
	public class GetMousePosition : Action
	{
		/// <summary>
		/// Holds Input.mousePosition: x and y are in screen pixels measured from the bottom-left
		/// corner, and z is 0.
		/// </summary>
		[RequiredField]
		[Tooltip("The stored result")]
		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public SharedVector3 storeResult;

		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public override void OnReset()
		{
			// Converts Vector3.zero into the shared variable; in screen terms this is the
			// bottom-left corner.
			storeResult = Vector3.zero;
		}

		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public override TaskStatus OnUpdate()
		{
			// The position is read fresh on each tick and stays in screen space. A scene position
			// needs a camera conversion such as ScreenToWorldPoint.
			storeResult.Value = Input.mousePosition;
			return TaskStatus.Success;
		}
	}
}
