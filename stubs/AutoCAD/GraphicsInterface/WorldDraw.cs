// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.GraphicsInterface): written for the SkaiTopas plug-in.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    // There is no screen: a regeneration is never aborted and drawing shows nothing.
    public partial class WorldDraw
    {
        internal WorldDraw() { }
        public bool RegenAbort => false;
        public WorldGeometry Geometry { get; } = new WorldGeometry();
    }

    public partial class WorldGeometry
    {
        internal WorldGeometry() { }
        public bool Draw(Entity value) => value != null;
    }
}
