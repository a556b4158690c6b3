// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.ApplicationServices): written for the SkaiTopas plug-in.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AcadHost")]

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static Autodesk.AutoCAD.Windows.Window MainWindow { get; } = new Autodesk.AutoCAD.Windows.Window();

        public static event SystemVariableChangedEventHandler SystemVariableChanged;
        /// <summary>
        /// Nothing in this stub raises BeginDoubleClick, whereas AutoCAD raises it when the user
        /// double-clicks in the drawing area.
        /// </summary>
        public static event BeginDoubleClickEventHandler BeginDoubleClick;

        // The session's system variables with AutoCAD's types and initial values (integers are shorts).
        static readonly Dictionary<string, object> sysvars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["ACADVER"] = "24.3s (LMS Tech)", ["DBLCLKEDIT"] = (short)1, ["PICKFIRST"] = (short)1, ["OSMODE"] = (short)4133,
            ["SNAPMODE"] = (short)0, ["SNAPSTYL"] = (short)0, ["SNAPTYPE"] = (short)0,
            ["SNAPBASE"] = new Point2d(0, 0), ["SNAPUNIT"] = new Point2d(10, 10), ["FILEDIA"] = (short)0,
            ["HPNAME"] = "ANSI31", ["HPANG"] = 0.0, ["HPSCALE"] = 1.0, ["HPASSOC"] = (short)1, ["HPSEPARATE"] = (short)0,
            ["HPLAYER"] = "use current", ["HPCOLOR"] = "use current", ["HPBACKGROUNDCOLOR"] = "None", ["HPTRANSPARENCY"] = "use current",
        };
        static readonly HashSet<string> readOnly = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ACADVER" };

        /// <summary>
        /// Only the names in the table above exist here, so asking for any other variable throws
        /// eInvalidInput, even one that AutoCAD defines.
        /// </summary>
        public static object GetSystemVariable(string name)
            => sysvars.TryGetValue(name, out object v) ? v : throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput: " + name);

        // The value takes the variable's type (an int sets a short variable); a change raises SystemVariableChanged.
        public static void SetSystemVariable(string name, object value)
        {
            object old = GetSystemVariable(name);
            if (readOnly.Contains(name)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput: " + name + " is read-only");
            object v;
            try
            {
                bool integral = value is short || value is int || value is long || value is byte;
                if (old is short) v = integral ? Convert.ToInt16(value) : throw new InvalidCastException();
                else if (old is double) v = integral || value is double || value is float ? Convert.ToDouble(value) : throw new InvalidCastException();
                else if (old.GetType() == value?.GetType()) v = value;
                else throw new InvalidCastException();
            }
            catch (System.Exception e) when (e is InvalidCastException || e is OverflowException)
            {
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidInput: " + name);
            }
            sysvars[name] = v;
            if (!Equals(old, v)) SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name.ToUpperInvariant(), true));
        }

        public static bool? ShowModalWindow(System.Windows.Window formToShow) => formToShow.ShowDialog();
        /// <summary>
        /// The owner handle and persistSizeAndPosition are ignored in these overloads, so the
        /// window gets no owner and no saved size or position; AutoCAD sets the owner and can
        /// restore the window's size and position.
        /// </summary>
        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window formToShow, bool persistSizeAndPosition) => formToShow.ShowDialog();
        public static void ShowModelessWindow(System.Windows.Window formToShow) => formToShow.Show();
        public static void ShowModelessWindow(IntPtr owner, System.Windows.Window formToShow, bool persistSizeAndPosition) => formToShow.Show();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name, bool changed) { Name = name; Changed = changed; }
        public string Name { get; }
        public bool Changed { get; }
    }

    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    public partial class BeginDoubleClickEventArgs : EventArgs
    {
        public BeginDoubleClickEventArgs(Point3d location) { Location = location; }
        public Point3d Location { get; }
    }

    public delegate void BeginDoubleClickEventHandler(object sender, BeginDoubleClickEventArgs e);

    // The same application as Core.Application, under the name acmgd gives it.
    public static partial class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static Autodesk.AutoCAD.Windows.Window MainWindow => Core.Application.MainWindow;
        public static event SystemVariableChangedEventHandler SystemVariableChanged
        { add => Core.Application.SystemVariableChanged += value; remove => Core.Application.SystemVariableChanged -= value; }
        public static event BeginDoubleClickEventHandler BeginDoubleClick
        { add => Core.Application.BeginDoubleClick += value; remove => Core.Application.BeginDoubleClick -= value; }
        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);
        public static bool? ShowModalWindow(System.Windows.Window formToShow) => Core.Application.ShowModalWindow(formToShow);
        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window formToShow, bool persistSizeAndPosition)
            => Core.Application.ShowModalWindow(owner, formToShow, persistSizeAndPosition);
        public static void ShowModelessWindow(System.Windows.Window formToShow) => Core.Application.ShowModelessWindow(formToShow);
        public static void ShowModelessWindow(IntPtr owner, System.Windows.Window formToShow, bool persistSizeAndPosition)
            => Core.Application.ShowModelessWindow(owner, formToShow, persistSizeAndPosition);
    }
}
