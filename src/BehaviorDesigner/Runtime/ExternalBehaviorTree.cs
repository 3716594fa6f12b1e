using System;
using Entry = OPS.Obfuscator.Attribute.ObfuscationAttribute;

namespace BehaviorDesigner.Runtime
{
	// a ExternalBehaviorTree is a ScriptableObject version of the BehaviorTree and can be setup to different Behaviors
	[System.Serializable]
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of some type skipping settings.")]
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of ScriptableObjects got deactivated by settings.")]
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of some type skipping settings.")]
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of ScriptableObjects got deactivated by settings.")]
	public class ExternalBehaviorTree : ExternalBehavior
	{
	}
}
