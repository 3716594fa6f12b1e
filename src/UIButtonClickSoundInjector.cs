/*
 * Adds the same click sound to every Button found in the scene, once, at Start, by attaching a
 * listener that asks the shared AudioManager to play the effect named by clickSFXId.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;
using UnityEngine.UI;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")][OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")][OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class UIButtonClickSoundInjector : MonoBehaviour
{
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")] public string clickSFXId = Strings.StringTable.GetString194();

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void Start()
    {
        InjectClickSound();
    }

    private void InjectClickSound()
    {
        // Passing true also finds buttons on inactive objects, so panels shown later still click;
        // buttons created after Start get no listener.
        foreach (Button btn in FindObjectsOfType<Button>(true))
        {
            RegisterButton(btn);
        }
    }
    private void RegisterButton(Button btn)
    {
        // The lambda reads clickSFXId at click time, so changing the field later changes the
        // sound.
        btn.onClick.AddListener(() => PlayClickSound());
    }
    void PlayClickSound()
    {
        AudioManager.Instance.PlaySfx(clickSFXId);
    }
}
