// Stand-in for Steamworks.NET's Steamworks.SteamUserStats: stats and achievements are kept in memory (until
// Player.Reset) and every change is logged, so that an unlock can be seen.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, int> intStats = new Dictionary<string, int>();
        private static readonly HashSet<string> achieved = new HashSet<string>();

        static SteamUserStats() => UnityEngine.Host.Player.Resetting += () => { intStats.Clear(); achieved.Clear(); };

        /// <summary>
        /// Every name succeeds here, and an unknown stat reads 0. Steam returns false for a stat it
        /// does not define, or before the user's stats have been received.
        /// </summary>
        public static bool GetStat(string pchName, out int pData)
        {
            intStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            intStats[pchName] = nData;
            Debug.Log("[Steam] stat set: " + pchName + " = " + nData);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (achieved.Add(pchName))
                Debug.Log("[Steam] achievement unlocked: " + pchName);
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            if (achieved.Remove(pchName))
                Debug.Log("[Steam] achievement cleared: " + pchName);
            return true;
        }

        public static bool StoreStats() => true;
    }
}
