// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Windows): written for the SkaiTopas plug-in.
using System;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Windows
{
    // The host has no windows on screen: a window's handle is zero.
    public partial class Window
    {
        internal Window() { }
        public IntPtr Handle => IntPtr.Zero;
        public virtual void Focus() { }
    }

    public partial class DocumentWindow : Window
    {
        readonly Document _doc;
        internal DocumentWindow(Document doc) { _doc = doc; }
        public Document Document => _doc;
        // Focusing a drawing's window makes it the active document.
        public override void Focus() => Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = _doc;
    }
}

// The plug-in names this namespace in a using alias but calls nothing in it.
namespace Autodesk.AutoCAD.Windows.Forms { internal static class NamespaceMarker { } }
