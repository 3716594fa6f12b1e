/*
 * Stops a chosen set of Interrupt tasks from running. On update it calls DoInterrupt on each entry
 * in interruptTasks, passing Success or Failure according to interruptSuccess. After that it
 * reports success itself. The interruptSuccess flag only decides the status the interrupted tasks
 * receive.
 */
namespace BehaviorDesigner.Runtime.Tasks
{
    using BehaviorDesigner.Runtime;
    using OPS.Obfuscator.Attribute;
    using UnityEngine;

    [TaskDescription("Perform the actual interruption. This will immediately stop the specified tasks from running and will return success or failure depending on the value of interrupt success.")]
    [TaskIcon("{SkinColor}PerformInterruptionIcon.png")]
    [NotObfuscatedCauseAttribute("Class: Because of some type skipping settings.")]
    [NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
    [NotObfuscatedCauseAttribute("Namespace: Because of some type skipping settings.")]
    [NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
    [NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
    public class PerformInterruption : Action
    {
        [Tooltip("The list of tasks to interrupt. Can be any number of tasks")]
        [NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
        #pragma warning disable 649 // Assigned through the inspector.
        public Interrupt[] interruptTasks;
        [Tooltip("When we interrupt the task should we return a task status of success?")]
        [NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
        public SharedBool interruptSuccess;
        #pragma warning restore 649

        // Execute the actual task.
        [NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
        public override TaskStatus OnUpdate()
        {
            // The array must be assigned before the first update, because Length is read here and
            // OnReset sets the array to null. An empty array interrupts nothing and still returns
            // Success.
            for (int i = 0; i < interruptTasks.Length; ++i)
            {
                // The status is chosen again on each pass, so every interrupted task gets the same
                // result as long as interruptSuccess does not change during the loop.
                interruptTasks[i].DoInterrupt(interruptSuccess.Value ? TaskStatus.Success : TaskStatus.Failure);
            }

            // Success is returned even when interruptSuccess is false; Failure only goes to the
            // tasks that were interrupted.
            return TaskStatus.Success;
        }

        [NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
        public override void OnReset()
        {
            // After a reset the array is null, so tasks must be assigned again in the inspector
            // before the next update.
            interruptTasks = null;
            interruptSuccess = false;
        }
    }
}
