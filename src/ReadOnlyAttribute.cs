/// <summary>
/// Defines a marker attribute that derives from Unity's PropertyAttribute and holds no data, so its
/// only effect is being present on a field.
/// </summary>
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the \'Do not obfuscate serializable classes\' settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: .Net Framework - Compatibility : Because of the \'Do not obfuscate serializable classes\' settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
public class ReadOnlyAttribute : UnityEngine.PropertyAttribute
{
  /// <summary>
  /// The empty parameterless constructor lets the attribute be applied with no arguments.
  /// </summary>
  public ReadOnlyAttribute()
  {
  }
}
