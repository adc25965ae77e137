// Stand-in for Xamarin.Mac: namespaces the program only imports; each holds an internal marker so that it exists.

namespace CoreAnimation { internal static class NamespaceMarker { } }
namespace CoreFoundation { internal static class NamespaceMarker { } }

namespace CoreLocation { internal static class NamespaceMarker { } }

namespace MapKit { internal static class NamespaceMarker { } }

namespace Security { internal static class NamespaceMarker { } }
namespace UniformTypeIdentifiers { internal static class NamespaceMarker { } }
namespace UserNotifications { internal static class NamespaceMarker { } }
