/*
 * Holds one set of player preferences as plain public fields: a language number, music and effect
 * volumes with separate mute flags, window and display toggles, gameplay toggles and a mini-screen
 * width. The class has no methods, so the field initializers are the only defaults, and nothing
 * here checks ranges or keeps fields consistent with each other. Every field is public and the
 * class is marked serializable, so Unity's serializer can store and restore all values together as
 * one object.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;
/// <summary>
/// Needed for Unity to serialize an instance of this class when it is held as a field of another
/// serialized object.
/// </summary>
[System.Serializable]
[NotObfuscatedCause("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[NotObfuscatedCause("Namespace: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class SettingData
{
	/// <summary>
	/// Starts at 0 in a new instance and is a bare int, so any code that reads it must keep it
	/// within the range that code supports.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int language;

	/// <summary>
	/// Starts at 1f, the top of Unity's usual 0 to 1 audio volume scale; nothing here clamps it to
	/// that range.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public float musicVolume = 1f;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public float sfxVolume = 1f;

	/// <summary>
	/// The mute flags are stored apart from the volumes, so toggling a mute flag leaves the saved
	/// volume level as it was.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public bool isMuteMusic;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public bool isMuteSFX;

	/// <summary>
	/// Unlike isMuteMusic and isMuteSFX, this flag starts true in a new instance.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
public bool isMuteBackground = true;

[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
public bool isTopmost;

[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
public bool isMiniScreen;

[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
public bool isMiniScreenAnchor;

[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
public bool isHideIcon;

[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
public bool isMoonMsg;

/// <summary>
/// One of four bools that start true, along with isMuteBackground, isAllPortrait and damageWords;
/// every other bool in the class starts false.
/// </summary>
[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
public bool altarHint = true;

[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
public bool isFreePatrol;

[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public bool isAutoBless;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public bool devSupportAltarSkin;
	
	/// <summary>
	/// Stored as an int with a default of 500; no lower or upper bound is applied here.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int MiniScreenWidth = 500;
	
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public bool isAllPortrait = true;
	
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public bool damageWords = true;
}
