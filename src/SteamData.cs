/*
 * Unity component that stores the local Steam user's ID as a string and exposes itself through a
 * static property. Awake registers the component before Start looks up the ID, and the ID is only
 * replaced when the Steam client is running; otherwise the field keeps its initial value and a
 * message is logged.
 */
using OPS.Obfuscator.Attribute;
using Steamworks;
using UnityEngine;

[NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class SteamData : MonoBehaviour
{
	/// <summary>
	/// Awake sets this, so each new component overwrites it and only the last awakened one is
	/// reachable.
	/// </summary>
	private static SteamData instance;

	public static SteamData Instance
	{
		get
		{
			return instance;
		}
		private set
		{
			instance = value;
		}
	}

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string user_id = Strings.StringTable.GetString114();

	public SteamData()
	{
	}

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
	private void Start()
	{
		LoadSteamUserId();
	}

	private void LoadSteamUserId()
	{
		if (SteamAPI.IsSteamRunning())
		{
			CSteamID steamID = SteamUser.GetSteamID();
			// The ID is kept as text, so readers of user_id need no Steamworks types.
			user_id = steamID.ToString();
			string text = Strings.StringTable.rrc();
			CSteamID val = steamID;
			Debug.Log(text + val.ToString());
		}
		else
		{
			Debug.Log(Strings.StringTable.rrd());
		}
	}

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
	private void Awake()
	{
		Instance = this;
	}
}
