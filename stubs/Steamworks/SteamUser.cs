// Stand-in for Steamworks.NET's Steamworks.SteamUser: the signed-in user's id comes from the STEAM_USER_ID setting
// (environment variable), or a made-up stand-in id that belongs to no real account.
using System;

namespace Steamworks
{
    public static class SteamUser
    {
        private const ulong DefaultSteamId = 76561190000000001UL;

        public static CSteamID GetSteamID()
        {
            return new CSteamID(ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_USER_ID"), out ulong id) ? id : DefaultSteamId);
        }
    }
}
