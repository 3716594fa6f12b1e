/*
 * Offers a public, parameterless OnClick that plays one fixed sound effect through the shared
 * AudioManager, so it can be chosen as a target in a UnityEvent such as a button's click list.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")][OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")][OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class UIButtonSound : MonoBehaviour
{
    // 通用点击声音触发器
    [NotObfuscatedCause("Because the method might be a gui method.")]
    public void OnClick()
    {
        AudioManager.Instance.PlaySfx(Strings.StringTable.GetString194());
    }

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void Update()
    {
    }
}
