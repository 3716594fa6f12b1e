/*
 * Writes a message to the Unity console on each update and then finishes with success. The
 * logError flag chooses between Debug.LogError and Debug.Log, and logTime chooses whether the text
 * is first formatted together with Time.time. OnReset puts the three inspector fields back to
 * their defaults.
 */
namespace BehaviorDesigner.Runtime.Tasks
{
    using OPS.Obfuscator.Attribute;
    using UnityEngine;

    [TaskDescription("Log is a simple task which will output the specified text and return success. It can be used for debugging.")]
    [TaskIcon("{SkinColor}LogIcon.png")]
    [NotObfuscatedCauseAttribute("Class: Because of some type skipping settings.")]
    [NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
    [NotObfuscatedCauseAttribute("Namespace: Because of some type skipping settings.")]
    [NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
    [NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
    public class Log : Action
    {
        [Tooltip("Text to output to the log")]
        [NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
        #pragma warning disable 649 // Assigned through the inspector.
        public SharedString text;
        [Tooltip("Is this text an error?")]
        [NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
        public SharedBool logError;
        [Tooltip("Should the time be included in the log message?")]
        [NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
        public SharedBool logTime;
        #pragma warning restore 649

        // Execute the actual task.
        [NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
        public override TaskStatus OnUpdate()
        {
            if (logError.Value) {
                // With logTime set, Time.time (seconds since the game started) becomes format
                // argument 0 and text becomes argument 1 of the string-table format; the formatted
                // string is cast back to SharedString so both branches of the conditional have the
                // same type.
                Debug.LogError(logTime.Value ? (SharedString)string.Format(Strings.StringTable.GetLogTimeFormat(), Time.time, text) : text);
            } else {
                Debug.Log(logTime.Value ? (SharedString)string.Format(Strings.StringTable.GetLogTimeFormat(), Time.time, text) : text);
            }

            // Success is returned whichever branch ran, so the task always completes in a single
            // tick.
            return TaskStatus.Success;
        }

        [NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
        public override void OnReset()
        {
            // The default text comes from the string table rather than being left unset.
            text = Strings.StringTable.GetString114();
            // The plain bool values are assigned directly to the SharedBool fields, which turns
            // off both the error level and the time prefix.
            logError = false;
            logTime = false;
        }
    }
}
