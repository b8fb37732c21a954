// Stand-in for Telerik UI for WPF: namespaces the program imports (using lines) without taking a
// type from them here; each holds only a marker so the import resolves.
namespace Telerik.Windows { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Data { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.GridView { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.RibbonView { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.Navigation { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.TabControl { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.FormatProviders { internal static class NamespaceMarker { } }
namespace Telerik.Windows.Controls.Chart { internal static class NamespaceMarker { } }
