/*
 * Declares a task type that runs another behavior tree inside the current one. It adds no members,
 * so all of its fields and logic come from BehaviorReference. The attributes on it attach a
 * description, a help page and an icon file name.
 */
namespace BehaviorDesigner.Runtime.Tasks
{
    using OPS.Obfuscator.Attribute;
    using UnityEngine;

    /// <summary>
    /// Because the class body is empty, this description string is the only place that states what
    /// the task is for.
    /// </summary>
    [TaskDescription("Behavior Tree Reference allows you to run another behavior tree within the current behavior tree.")]
    [HelpURL("https://www.opsive.com/support/documentation/behavior-designer/external-behavior-trees/")]
    [TaskIcon("BehaviorTreeReferenceIcon.png")]
    [NotObfuscatedCauseAttribute("Class: Because of some type skipping settings.")]
    [NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
    [NotObfuscatedCauseAttribute("Namespace: Because of some type skipping settings.")]
    [NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
    [NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
    public class BehaviorTreeReference : BehaviorReference
    {
    }
}
