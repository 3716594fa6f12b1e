// Stand-in for Unity Visual Scripting's Unity.VisualScripting.ComponentHolderProtocol.GetOrAddComponent: the
// component of that type on the GameObject of a GameObject or component, added when missing.
namespace Unity.VisualScripting
{
    public static class ComponentHolderProtocol
    {
        public static T GetOrAddComponent<T>(this UnityEngine.Object uo) where T : UnityEngine.Component
        {
            UnityEngine.GameObject go = uo is UnityEngine.Component c ? c.gameObject : (UnityEngine.GameObject)uo;
            T found = go.GetComponent<T>();
            return found != null ? found : go.AddComponent<T>();
        }
    }
}
