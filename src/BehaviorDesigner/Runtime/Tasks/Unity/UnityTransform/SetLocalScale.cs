/*
 * Behavior tree action that writes a shared Vector3 into a Transform's scale relative to its
 * parent. OnStart resolves the target GameObject and caches its Transform. OnUpdate applies the
 * scale and returns in the same tick. OnReset restores the defaults but keeps the cache.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace BehaviorDesigner.Runtime.Tasks.Unity.UnityTransform
{
    [TaskCategory("Unity/Transform")]
    [TaskDescription("Sets the local scale of the Transform. Returns Success.")]
    [NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
    [NotObfuscatedCause("Class: Because of some type skipping settings.")]
    [NotObfuscatedCause("Namespace: Because of some type skipping settings.")]
    [NotObfuscatedCause("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
    [NotObfuscatedCause("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
    public class SetLocalScale : Action
    {
        [Tooltip("The GameObject that the task operates on. If null the task GameObject is used.")]
        [NotObfuscatedCause("Because of some type skipping settings.")]
        public SharedGameObject targetGameObject;
        /// <summary>
        /// Per-axis multipliers combined with the parent's scale: (2, 1, 1) under an unrotated
        /// parent scaled (3, 1, 1) gives a world scale of (6, 1, 1).
        /// </summary>
        [Tooltip("The local scale of the Transform")]
        [NotObfuscatedCause("Because of some type skipping settings.")]
        public SharedVector3 localScale;

        [NotObfuscatedCause("Because of some type skipping settings.")]
        private Transform targetTransform;
        [NotObfuscatedCause("Because of some type skipping settings.")]
        private GameObject prevGameObject;
        [NotObfuscatedCause("Because of some type skipping settings.")]
        public override void OnStart()
        {
            GameObject defaultGameObject = this.GetDefaultGameObject(this.targetGameObject.Value);
            // GetComponent is only called when the resolved GameObject changes, and prevGameObject
            // then tracks the new target.
            if (defaultGameObject != this.prevGameObject)
            {
                this.targetTransform = defaultGameObject.GetComponent<Transform>();
                this.prevGameObject = defaultGameObject;
            }
        }

        [NotObfuscatedCause("Because of some type skipping settings.")]
        public override void OnReset()
        {
            this.targetGameObject = null;
            // The reset default is (0, 0, 0), not (1, 1, 1), so an unchanged value shrinks the
            // target to zero size on every axis.
            this.localScale = Vector3.zero;
        }
        [NotObfuscatedCause("Because of some type skipping settings.")]
        public override TaskStatus OnUpdate()
        {
            // Without a cached Transform the task logs a warning and reports Failure instead of
            // throwing.
            if (targetTransform == null) {
                Debug.LogWarning("Transform is null");
                return TaskStatus.Failure;
            }

            targetTransform.localScale = localScale.Value;

            return TaskStatus.Success;
        }
    }
}
