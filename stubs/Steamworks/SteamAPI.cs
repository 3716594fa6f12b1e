// Stand-in for Steamworks.NET's Steamworks.SteamAPI: the Steam client is always reported as running.
namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool IsSteamRunning() => true;

        public static bool Init() => true;
    }
}
