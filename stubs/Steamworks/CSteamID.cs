// Stand-in for Steamworks.NET's Steamworks.CSteamID: a 64-bit Steam account id.
namespace Steamworks
{
    /// <summary>
    /// Only the raw 64-bit value is held. Steamworks.NET's CSteamID also has IsValid and accessors
    /// for the account id, type and universe.
    /// </summary>
    public struct CSteamID
    {
        public static readonly CSteamID Nil = new CSteamID();

        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }

        public override string ToString() => m_SteamID.ToString();

        public override bool Equals(object other) => other is CSteamID id && id.m_SteamID == m_SteamID;

        public override int GetHashCode() => m_SteamID.GetHashCode();

        public static bool operator ==(CSteamID x, CSteamID y) => x.m_SteamID == y.m_SteamID;

        public static bool operator !=(CSteamID x, CSteamID y) => !(x == y);
    }
}
