// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Internal): written for the SkaiTopas plug-in.
// The plug-in names these namespaces in its usings but calls nothing in them; an internal type makes each exist.
namespace Autodesk.AutoCAD.Internal { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Internal.PropertyInspector { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Internal.Calculator.EE { internal static class NamespaceMarker { } }
