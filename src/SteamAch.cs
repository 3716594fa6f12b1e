/*
 * Wraps Steam achievement calls behind a static instance and, shortly after start, checks whether
 * Steam and a user id are available. Awake publishes the instance. Start launches a coroutine that
 * waits half a second, then disables the component if SteamManager is not initialized, the user id
 * is zero, or reading the id throws. Disabling does not block the public methods: each one checks
 * SteamManager.Initialized itself and returns early when it is false.
 */
using System;
using System.Collections;
using OPS.Obfuscator.Attribute;
using Steamworks;
using Strings;
using UnityEngine;

[NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class SteamAch : MonoBehaviour
{
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public static SteamAch Instance;

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Start()
    {
        StartCoroutine(CheckSteamState());
    }

    private IEnumerator CheckSteamState()
    {
        // SteamManager.Initialized is read only after a 0.5 s delay, so a manager that finishes
        // initializing within that window counts as ready.
        yield return new WaitForSeconds(0.5f);
        Debug.Log(string.Format(StringTable.paf(), SteamManager.Initialized));
        if (!SteamManager.Initialized)
        {
            Debug.LogError(StringTable.pag());
            base.enabled = false;
            yield break;
        }
        Debug.Log(StringTable.pah());
        // C# allows yield break but not yield return inside a try block that has a catch, so any
        // waiting has to stay outside this block.
        try
        {
            CSteamID steamId = SteamUser.GetSteamID();
            Debug.Log(string.Format(StringTable.pai(), steamId));
            // A nil or zero id disables the component in the same way as an uninitialized Steam.
            if (steamId == CSteamID.Nil || steamId.m_SteamID == 0)
            {
                base.enabled = false;
                yield break;
            }
        }
        catch (Exception ex)
        {
            // Only the exception's type name is logged, not its message or stack trace.
            Debug.LogError(StringTable.paj() + ex.GetType().Name);
            base.enabled = false;
        }
    }

    public void UnlockAchievement(string achivementID)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }
        bool bAchieved = false;
        // Reading the state first means an achievement that is already unlocked is only logged and
        // not set again.
        SteamUserStats.GetAchievement(achivementID, out bAchieved);
        if (bAchieved)
        {
            Debug.Log(StringTable.par() + achivementID + StringTable.pas());
        }
        else if (SteamUserStats.SetAchievement(achivementID))
        {
            Debug.Log(StringTable.par() + achivementID + StringTable.pat());
            // SetAchievement changes the value only in the local Steam client; StoreStats sends it
            // to the Steam servers, and its success gets a separate log line.
            if (SteamUserStats.StoreStats())
            {
                Debug.Log(StringTable.par() + achivementID + StringTable.pau());
            }
        }
    }

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Update()
    {
    }

    public void ResetAchievement(string achivementID)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }
        // Logs only when Steam reports the achievement as cleared; nothing is logged on failure.
        if (SteamUserStats.ClearAchievement(achivementID))
        {
            Debug.Log(StringTable.par() + achivementID + StringTable.pav());
        }
    }

    /// <summary>
    /// Uses the same read, set and store flow as UnlockAchievement, with a separate set of log
    /// strings.
    /// </summary>
    public void UnlockAchievementAlt(string achivementID)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }
        bool bAchieved = false;
        SteamUserStats.GetAchievement(achivementID, out bAchieved);
        if (bAchieved)
        {
            Debug.Log(StringTable.pax() + achivementID + StringTable.pay());
        }
        else if (SteamUserStats.SetAchievement(achivementID))
        {
            Debug.Log(StringTable.paz() + achivementID + StringTable.pba());
            if (SteamUserStats.StoreStats())
            {
                Debug.Log(StringTable.pbb() + achivementID + StringTable.pbc());
            }
        }
    }

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Awake()
    {
        // Each Awake overwrites the reference, so when several SteamAch components exist, the one
        // that woke last is the one used.
        Instance = this;
    }
}
