// Stand-in for UnityEngine namespaces the game imports but takes nothing from (UnityEngine.U2D, PlayerLoop,
// Playables, Animations, Video, ResourceManagement.ResourceProviders). A namespace only exists in an assembly
// through a type, so each gets one internal placeholder that nothing uses.

namespace UnityEngine.U2D { internal static class NamespacePlaceholder { } }
namespace UnityEngine.PlayerLoop { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Playables { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Animations { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Video { internal static class NamespacePlaceholder { } }
namespace UnityEngine.ResourceManagement.ResourceProviders { internal static class NamespacePlaceholder { } }
