/*
 * Behavior tree action that replaces a shared float with its absolute value in place and reports
 * success on every update.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Unity.Math;
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Unity.Math
{
	[TaskCategory("Unity/Math")]
	[TaskDescription("Stores the absolute value of the float.")]
	[NotObfuscatedCause("Class: Because of some type skipping settings.")]
	[NotObfuscatedCause("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
	[NotObfuscatedCause("Namespace: Because of some type skipping settings.")]
	[NotObfuscatedCause("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
	[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
	public class FloatAbs : Action
	{
		/// <summary>
		/// The field is both input and output: it is read and then overwritten in the same update,
		/// so -2.5 becomes 2.5 while 0 and positive values stay unchanged.
		/// </summary>
		[Tooltip("The float to return the absolute value of")]
		[NotObfuscatedCause("Because of some type skipping settings.")]
		public SharedFloat floatVariable;

		[NotObfuscatedCause("Because of some type skipping settings.")]
		public override TaskStatus OnUpdate()
		{
			floatVariable.Value = Mathf.Abs(floatVariable.Value);
			// The task never fails or keeps running, so it finishes in one tick.
			return TaskStatus.Success;
		}

		[NotObfuscatedCause("Because of some type skipping settings.")]
		public override void OnReset()
		{
			// This resets the input to zero through the implicit float-to-SharedFloat conversion.
			floatVariable = 0f;
		}
	}
}
