// Stand-in for library namespaces the game imports but takes nothing from (SickDev.CrashSystem,
// QFramework, EasyCharacterMovement, FairyGUI.Dynamic, AOT, DG.Tweening.Plugins, DG.Tweening.Core.Easing,
// Unity.VisualScripting.FullSerializer). A namespace only exists in an assembly through a type, so
// each gets one internal placeholder that nothing uses.

namespace SickDev.CrashSystem { internal static class NamespacePlaceholder { } }
namespace QFramework { internal static class NamespacePlaceholder { } }
namespace EasyCharacterMovement { internal static class NamespacePlaceholder { } }
namespace FairyGUI.Dynamic { internal static class NamespacePlaceholder { } }
namespace AOT { internal static class NamespacePlaceholder { } }
namespace DG.Tweening.Plugins { internal static class NamespacePlaceholder { } }
namespace DG.Tweening.Core.Easing { internal static class NamespacePlaceholder { } }
namespace Unity.VisualScripting.FullSerializer { internal static class NamespacePlaceholder { } }
