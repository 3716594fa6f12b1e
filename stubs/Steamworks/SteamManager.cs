// Stand-in for Steamworks.NET's SteamManager sample script (global namespace, as in the package): the first look at
// Initialized creates the hidden "SteamManager" object, whose Awake starts the (stand-in) Steam API.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;
    private bool m_bInitialized;

    public static bool Initialized
    {
        get
        {
            if (s_instance == null)
                new GameObject("SteamManager").AddComponent<SteamManager>();
            return s_instance.m_bInitialized;
        }
    }

    private void Awake()
    {
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        m_bInitialized = SteamAPI.Init();
    }
}
