/*
 * Behavior tree action that copies an AudioSource's priority into a shared int. OnStart resolves
 * the target object and caches its AudioSource, and OnUpdate depends on that cached reference, so
 * the two must be called in that order; a missing component turns into a warning and a Failure
 * status.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;
using Strings;

namespace BehaviorDesigner.Runtime.Tasks.Unity.UnityAudioSource
{
	[TaskCategory("Unity/AudioSource")]
	[TaskDescription("Stores the priority value of the AudioSource. Returns Success.")]
	
	[DoNotRenameClass] [DoNotRenameNamespace]
	public class GetPriority : Action
	{
		[Tooltip("The GameObject that the task operates on. If null the task GameObject is used.")]
		[DoNotRename]
		public SharedGameObject targetGameObject;
		[Tooltip("The priority value of the AudioSource")]
		[RequiredField]
		[DoNotRename]
		public SharedInt storeValue;
		
		// cached component reference
		[DoNotRename]
		private AudioSource audioSource;
		[DoNotRename]
		private GameObject prevGameObject;
		
		[DoNotRename]
		public override void OnReset()
		{
			targetGameObject = null;
			// An int literal is assigned here, because the field is a SharedInt and converts from
			// int implicitly.
			storeValue = 1;
		}
		
		
		[DoNotRename]
		public override TaskStatus OnUpdate()
		{
			// Fails on every update until OnStart finds an AudioSource on the target.
			if (audioSource == null) {
				Debug.LogWarning(StringTable.MissingAudioSourceWarning());
				return TaskStatus.Failure;
			}
			storeValue.Value = audioSource.priority;
			return TaskStatus.Success;
		}
		
		[DoNotRename]
		public override void OnStart()
		{
			GameObject gameObject = GetDefaultGameObject(targetGameObject.Value);
			// Repeats the component lookup only for a different object; if the new object lacks an
			// AudioSource, the cache becomes null.
			if (gameObject != prevGameObject) {
				audioSource = gameObject.GetComponent<AudioSource>();
				prevGameObject = gameObject;
			}
		}
	}
}
