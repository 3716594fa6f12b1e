/*
 * A condition that succeeds while an AudioSource is playing on the target object, or on the task's
 * own object when no target is set. OnStart fetches the component again only when the resolved
 * object differs from the one used at the previous start, and caches both. A missing AudioSource
 * logs a warning and fails.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;
using Strings;

namespace BehaviorDesigner.Runtime.Tasks.Unity.UnityAudioSource
{
	[TaskCategory("Unity/AudioSource")]
	[TaskDescription("Returns Success if the AudioClip is playing, otherwise Failure.")]
	
	[DoNotRenameClass] [DoNotRenameNamespace]
	public class IsPlaying : Conditional
	{
		[Tooltip("The GameObject that the task operates on. If null the task GameObject is used.")]
		[DoNotRename]
		public SharedGameObject targetGameObject;
		
		// cached component reference
		[DoNotRename]
		private AudioSource audioSource;
		[DoNotRename]
		private GameObject prevGameObject;
		
		[DoNotRename]
		public override TaskStatus OnUpdate()
		{
			if (audioSource == null) {
				Debug.LogWarning(StringTable.MissingAudioSourceWarning());
				return TaskStatus.Failure;
			}
			if (!audioSource.isPlaying) {
				return TaskStatus.Failure;
			}
			return TaskStatus.Success;
		}
		
		[DoNotRename]
		public override void OnStart()
		{
			GameObject gameObject = GetDefaultGameObject(targetGameObject.Value);
			// Comparing with the previous object avoids calling GetComponent on every start.
			if (gameObject != prevGameObject) {
				audioSource = gameObject.GetComponent<AudioSource>();
				prevGameObject = gameObject;
			}
		}
		
		
		[DoNotRename]
		public override void OnReset()
		{
			// Only the target is cleared; the cached source stays until a different object is
			// resolved.
			targetGameObject = null;
		}
	}
}
