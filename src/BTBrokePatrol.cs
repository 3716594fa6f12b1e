/*
 * Behavior Designer action task that, on each update, copies one shared boolean into another and
 * reports success. This lets a behavior tree pass a flag between its shared variables in a single
 * step.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using OPS.Obfuscator.Attribute;

[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
public class BTBrokePatrol: Action
{
    /// <summary>
    /// Destination flag, overwritten on every update with the input's current value.
    /// </summary>
    public SharedBool BrokenOutput;

    /// <summary>
    /// Source flag, which is only read here and never changed.
    /// </summary>
    public SharedBool BrokenInput;

    [NotObfuscatedCauseAttribute("Method is in group that has external definition (is in some assembly that gets not obfuscated).")]
    [NotObfuscatedCauseAttribute("Some other Method in the Method group getting skipped.")]
    public override TaskStatus OnUpdate()
    {
        BrokenOutput.Value = BrokenInput.Value;
        // Always succeeds, so the task finishes in one tick and never reports Running or Failure.
        return TaskStatus.Success;
    }
}
