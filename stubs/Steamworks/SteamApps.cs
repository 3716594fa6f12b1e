// Stand-in for Steamworks.NET's Steamworks.SteamApps: no DLC is owned, unless a test says otherwise.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamApps
    {
        private static readonly HashSet<uint> installedDlc = new HashSet<uint>();

        static SteamApps() => UnityEngine.Host.Player.Resetting += installedDlc.Clear;

        public static bool BIsDlcInstalled(AppId_t appID) => installedDlc.Contains(appID.m_AppId);

        // Test-only: not part of Steamworks; the game never calls it.
        public static void SetDlcInstalledForTests(AppId_t appID, bool installed)
        {
            if (installed)
                installedDlc.Add(appID.m_AppId);
            else
                installedDlc.Remove(appID.m_AppId);
        }
    }
}
