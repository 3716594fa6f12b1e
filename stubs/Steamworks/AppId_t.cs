// Stand-in for Steamworks.NET's Steamworks.AppId_t: a Steam app (or DLC) id.
namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }
}
