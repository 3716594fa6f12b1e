/*
 * Checks, on each behavior-tree update, whether a chosen GameObject is active in the scene
 * hierarchy and reports Success or Failure. OnUpdate reads the shared target, resolves it through
 * GetDefaultGameObject, and maps Unity's activeInHierarchy flag to a task status, while OnReset
 * clears the shared reference.
 */
using OPS.Obfuscator.Attribute;

namespace BehaviorDesigner.Runtime.Tasks.Unity.UnityGameObject
{
	[NotObfuscatedCauseAttribute("Class: Because of some type skipping settings.")]
	[NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
	[NotObfuscatedCauseAttribute("Namespace: Because of some type skipping settings.")]
	[NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
	[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
	[TaskDescription("Returns Success if the GameObject is active in the hierarchy, otherwise Failure.")]
	[TaskCategory("Unity/GameObject")]
	public class ActiveInHierarchy : Conditional
	{
		[Tooltip("The GameObject that the task operates on. If null the task GameObject is used.")]
		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public SharedGameObject targetGameObject;

		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public override TaskStatus OnUpdate()
		{
			// activeInHierarchy is false if the object itself or any of its parents is inactive,
			// so an active child under a disabled parent still yields Failure.
			if (!GetDefaultGameObject(targetGameObject.Value).activeInHierarchy)
			{
				return TaskStatus.Failure;
			}
			return TaskStatus.Success;
		}

		[NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
		public override void OnReset()
		{
			// Reset drops the whole shared variable, not just the GameObject it holds.
			targetGameObject = null;
		}
	}
}
