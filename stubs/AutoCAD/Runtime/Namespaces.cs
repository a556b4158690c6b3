// Stand-in for AutoCAD's managed API: namespaces the plug-in names in usings without using their members.
namespace Autodesk.AutoCAD.PlottingServices { public static partial class PlotConfigManager { } }
namespace Autodesk.AutoCAD.LayerManager { internal static class Placeholder { } }
namespace Autodesk.AutoCAD.Runtime.Interop { internal static class Placeholder { } }
namespace Autodesk.AutoCAD.GraphicsSystem { internal static class Placeholder { } }
namespace Autodesk.AutoCAD.Publishing { internal static class Placeholder { } }
namespace Autodesk.AutoCAD.Interop.Common { internal static class Placeholder { } }
