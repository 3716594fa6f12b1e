/*
 * Reports, as a behavior-tree condition, whether the ParticleSystem on a target GameObject is
 * currently paused. OnStart resolves the target through the base class and caches the component,
 * looking it up again only when the resolved object differs from the previous one. OnUpdate uses
 * that cached component without resolving anything itself. It returns Success only while Unity
 * reports the paused state.
 */
namespace BehaviorDesigner.Runtime.Tasks.Unity.UnityParticleSystem
{
	using BehaviorDesigner.Runtime;
	using BehaviorDesigner.Runtime.Tasks;
	using UnityEngine;
	using OPS.Obfuscator.Attribute;

    [TaskCategory("Unity/ParticleSystem"), TaskDescription("Is the Particle System paused?")]
    [NotObfuscatedCause("Class: Because of some type skipping settings.")]
    [NotObfuscatedCause("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
    [NotObfuscatedCause("Namespace: Because of some type skipping settings.")]
    [NotObfuscatedCause("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
    [NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
    public class IsPaused : BehaviorDesigner.Runtime.Tasks.Conditional
    {
		[NotObfuscatedCause("Because of some type skipping settings.")]
		[BehaviorDesigner.Runtime.Tasks.Tooltip("The GameObject that the task operates on. If null the task GameObject is used.")]
		public SharedGameObject targetGameObject;
		/// <summary>
		/// Set by OnStart and null when the target has no ParticleSystem. A null here makes every
		/// OnUpdate log a warning and fail.
		/// </summary>
		[NotObfuscatedCause("Because of some type skipping settings.")]
		private ParticleSystem particleSystem;
		/// <summary>
		/// Remembers which object particleSystem belongs to, so repeated starts on the same target
		/// reuse the component.
		/// </summary>
		[NotObfuscatedCause("Because of some type skipping settings.")]
		private GameObject prevGameObject;

        [NotObfuscatedCause("Because of some type skipping settings.")]
        public override void OnReset()
        {
            // Resetting clears only the shared target. The cached component survives until OnStart
            // sees a different object.
            targetGameObject = null;
        }


        [NotObfuscatedCause("Because of some type skipping settings.")]
        public override void OnStart()
        {
            var currentGameObject = base.GetDefaultGameObject(targetGameObject.Value);
            // Unity's overloaded != compares object identity, so the cache is reused whenever the
            // same GameObject resolves again. A missing component is therefore not looked up a
            // second time.
            if (currentGameObject != prevGameObject)
            {
                particleSystem = currentGameObject.GetComponent<ParticleSystem>();
                prevGameObject = currentGameObject;
            }
        }

        [NotObfuscatedCause("Because of some type skipping settings.")]
        public override TaskStatus OnUpdate()
        {
            // This also catches a component destroyed after OnStart, because Unity's == reports
            // destroyed objects as null.
            if (particleSystem == null)
            {
                Debug.LogWarning(Strings.StringTable.xse());
                return TaskStatus.Failure;
            }
            // isPaused is read as it is at this moment. Playing, and any other state that is not
            // paused, gives Failure; the task never waits for a pause.
            if (!particleSystem.isPaused)
            {
                return TaskStatus.Failure;
            }
            return TaskStatus.Success;
        }
    }
}
