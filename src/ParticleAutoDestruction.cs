/*
 * Removes a finished particle effect: Start caches the particle systems under this object, then
 * each Update checks whether every cached system reports stopped, and once all do it destroys
 * EffectRoot and this object.
 */
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class ParticleAutoDestruction : MonoBehaviour
{
  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
  public GameObject EffectRoot;
  /// <summary>
  /// Filled once in Start; GetComponentsInChildren covers this object and its children, and by
  /// default skips inactive ones.
  /// </summary>
  private ParticleSystem[] ps;

  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
  void Start() => this.ps = this.GetComponentsInChildren<ParticleSystem>();

  [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
  private void Update()
  {
    // Stays true only if every cached system is stopped; an empty array leaves it true, so an
    // object without particle systems is destroyed on its first Update.
    bool flag = true;
    foreach (ParticleSystem particleSystem in this.ps)
    {
      if (!particleSystem.isStopped)
        flag = false;
    }
    if (!flag)
      return;
    // Object.Destroy is deferred to the end of the frame, so both objects disappear together.
    Object.Destroy(this.EffectRoot);
    Object.Destroy(this.gameObject);
  }
}
