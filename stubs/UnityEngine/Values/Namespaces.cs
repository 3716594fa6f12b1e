// Stand-in for Unity namespaces that game files import but take nothing from (UnityEngine.Serialization,
// UnityEngine.Rendering, UnityEngine.TextCore): an internal marker type makes each one exist.
namespace UnityEngine.Serialization { internal static class NamespaceMarker { } }
namespace UnityEngine.Rendering { internal static class NamespaceMarker { } }
namespace UnityEngine.TextCore { internal static class NamespaceMarker { } }
