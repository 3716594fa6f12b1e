/*
 * Unity component whose Start and Update hooks contain no code. Unity calls Start once before the
 * first frame and Update every frame, so attaching this adds no behavior.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

[NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class BTCheckPatrol: MonoBehaviour
{
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Update()
    {
    }

    /// <summary>
    /// Runs once before the object's first Update, only if the component is enabled.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Start()
    {
    }
}
