// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.EditorInput): written for the SkaiTopas plug-in.
// Every prompt takes its answer from ScriptInput (one line per prompt) and echoes prompt and answer to ScriptInput.Output.
using System;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public sealed partial class Editor
    {
        readonly Document _doc;
        ViewTableRecord _view = new ViewTableRecord();
        Point3d _lastPoint;

        internal Editor(Document doc) { _doc = doc; CurrentUserCoordinateSystem = Matrix3d.Identity; }

        public Document Document => _doc;
        Database Db => _doc.Database;
        public Matrix3d CurrentUserCoordinateSystem { get; set; }

        public ObjectId CurrentViewportObjectId
            => Db.TileMode ? Db.FindRecord(Db.ViewportTableId, "*Active") : Db.PaperSpaceVportId;

        /// <summary>
        /// Messages go to ScriptInput's output instead of a command line.
        /// </summary>
        public void WriteMessage(string message) => ScriptInput.Write(message);
        public void WriteMessage(string message, params object[] parameter) => ScriptInput.Write(string.Format(message, parameter));

        // There is no screen: regeneration and redraw have nothing to do.
        public void Regen() { }
        public void UpdateScreen() { }
        public void DrawVector(Point3d from, Point3d to, int color, bool drawHighlighted) { }

        public ViewTableRecord GetCurrentView() => DwgFormat.Copy(_view);
        public void SetCurrentView(ViewTableRecord value) { _view = DwgFormat.Copy(value); }

        public EditorUserInteraction StartUserInteraction(System.Windows.Window window)
        {
            window.Hide();
            return new EditorUserInteraction(() => window.Show());
        }

        // One answer: OK with the text the caller accepted, Keyword with the keyword's global name (or the
        // arbitrary text), None for Enter where enterOk, Cancel for *Cancel* or the end of the script.
        internal static PromptStatus Ask(string prompt, KeywordCollection keywords, bool enterOk, bool arbitrary,
            Func<string, string> accept, out string text)
        {
            while (true)
            {
                ScriptInput.Write(prompt);
                string line = ScriptInput.Next();
                if (line == null) { ScriptInput.WriteLine("*Cancel*"); text = null; return PromptStatus.Cancel; }
                ScriptInput.WriteLine(line);
                text = line.Trim();
                if (string.Equals(text, "*Cancel*", StringComparison.OrdinalIgnoreCase)) return PromptStatus.Cancel;
                if (text.Length == 0)
                {
                    if (enterOk) return PromptStatus.None;
                    continue;
                }
                Keyword k = keywords?.Match(text);
                if (k != null) { text = k.GlobalName; return PromptStatus.Keyword; }
                string error = accept(text);
                if (error == null) return PromptStatus.OK;
                if (arbitrary) return PromptStatus.Keyword;
                ScriptInput.WriteLine(error);
            }
        }

        static readonly CultureInfo inv = CultureInfo.InvariantCulture;
        internal static string Show(double d) => d.ToString("0.####", inv);
        static bool Number(string s, out double d) => double.TryParse(s, NumberStyles.Float, inv, out d);

        // "x,y[,z]" or "@dx,dy[,dz]" from the last point; a missing z is the current elevation.
        internal bool TryPoint(string s, out Point3d p)
        {
            p = default;
            bool relative = s.StartsWith("@");
            string[] parts = (relative ? s.Substring(1) : s).Split(',');
            if (relative && parts.Length == 1 && parts[0].Trim().Length == 0) { p = _lastPoint; return true; }
            if (parts.Length < 2 || parts.Length > 3) return false;
            var v = new double[3];
            for (int i = 0; i < parts.Length; i++) if (!Number(parts[i].Trim(), out v[i])) return false;
            if (parts.Length == 2) v[2] = relative ? 0 : Db.Elevation;
            p = relative ? _lastPoint + new Vector3d(v[0], v[1], v[2]) : new Point3d(v[0], v[1], v[2]);
            return true;
        }

        internal PromptPointResult AcquirePoint(string prompt, KeywordCollection keywords, bool allowNone, bool arbitrary)
        {
            Point3d p = default;
            PromptStatus st = Ask(prompt, keywords, allowNone, arbitrary, s => TryPoint(s, out p) ? null : "Invalid point.", out string text);
            if (st == PromptStatus.OK) { _lastPoint = p; return new PromptPointResult(st, text, p); }
            return new PromptPointResult(st, st == PromptStatus.Keyword ? text : null);
        }

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));
        public PromptPointResult GetPoint(PromptPointOptions options)
            => AcquirePoint(options.Compose(null), options.Keywords, options.AllowNone, options.AllowArbitraryInput);

        public PromptPointResult GetCorner(string message, Point3d basePoint) => GetCorner(new PromptCornerOptions(message, basePoint));
        public PromptPointResult GetCorner(PromptCornerOptions options)
            => AcquirePoint(options.Compose(null), options.Keywords, options.AllowNone, options.AllowArbitraryInput);

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));
        public PromptResult GetString(PromptStringOptions options)
        {
            string def = options.UseDefaultValue ? options.DefaultValue : null;
            ScriptInput.Write(options.Compose(string.IsNullOrEmpty(def) ? null : def));
            string line = ScriptInput.Next();
            if (line == null) { ScriptInput.WriteLine("*Cancel*"); return new PromptResult(PromptStatus.Cancel, null); }
            ScriptInput.WriteLine(line);
            if (string.Equals(line.Trim(), "*Cancel*", StringComparison.OrdinalIgnoreCase)) return new PromptResult(PromptStatus.Cancel, null);
            if (!options.AllowSpaces) line = line.Trim();
            return new PromptResult(PromptStatus.OK, line.Length == 0 && def != null ? def : line);
        }

        // File dialogs are answered as with FILEDIA=0: the path on one line (Enter takes the initial file name).
        public PromptFileNameResult GetFileNameForOpen(PromptOpenFileOptions options) => FileName(options, true);
        public PromptFileNameResult GetFileNameForSave(PromptSaveFileOptions options) => FileName(options, false);

        PromptFileNameResult FileName(PromptFileOptions o, bool mustExist)
        {
            string initial = string.IsNullOrEmpty(o.InitialFileName) ? null
                : System.IO.Path.Combine(o.InitialDirectory ?? "", o.InitialFileName);
            PromptStatus st = Ask(o.Compose(initial), null, initial != null, false,
                s => !mustExist || System.IO.File.Exists(s) ? null : "Can't find file " + s + ".", out string text);
            if (st == PromptStatus.None) return new PromptFileNameResult(PromptStatus.OK, initial);
            return new PromptFileNameResult(st, st == PromptStatus.OK ? text : null);
        }

        public PromptResult GetKeywords(string message, params string[] globalKeywords)
        {
            var o = new PromptKeywordOptions(message);
            foreach (string k in globalKeywords) o.Keywords.Add(k);
            return GetKeywords(o);
        }

        // Answers OK with the keyword's global name (Enter gives the default keyword where one is set).
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            string def = options.Keywords.DefaultGlobalName;
            PromptStatus st = Ask(options.Compose(options.Keywords.Default), options.Keywords, options.AllowNone || def != null,
                options.AllowArbitraryInput, s => "Invalid option keyword.", out string text);
            if (st == PromptStatus.None && def != null) return new PromptResult(PromptStatus.OK, def);
            if (st == PromptStatus.Keyword) return new PromptResult(PromptStatus.OK, text);
            return new PromptResult(st, null);
        }

        static string CheckSign(double v, bool allowNegative, bool allowZero)
        {
            if (!allowNegative && v < 0) return allowZero ? "Value must be positive." : "Value must be positive and nonzero.";
            if (!allowZero && v == 0) return "Value must be nonzero.";
            return null;
        }

        public PromptDoubleResult GetDouble(string message) => GetDouble(new PromptDoubleOptions(message));
        public PromptDoubleResult GetDouble(PromptDoubleOptions o)
        {
            double v = 0;
            PromptStatus st = Ask(o.Compose(o.UseDefaultValue ? Show(o.DefaultValue) : null), o.Keywords, o.AllowNone || o.UseDefaultValue,
                o.AllowArbitraryInput, s => !Number(s, out v) ? "Requires numeric value." : CheckSign(v, o.AllowNegative, o.AllowZero), out string text);
            return NumberResult(st, text, v, o.UseDefaultValue, o.DefaultValue);
        }

        static PromptDoubleResult NumberResult(PromptStatus st, string text, double v, bool useDefault, double def)
        {
            if (st == PromptStatus.None && useDefault) return new PromptDoubleResult(PromptStatus.OK, null, def);
            if (st == PromptStatus.OK) return new PromptDoubleResult(st, null, v);
            return new PromptDoubleResult(st, st == PromptStatus.Keyword ? text : null);
        }

        public PromptIntegerResult GetInteger(string message) => GetInteger(new PromptIntegerOptions(message));
        public PromptIntegerResult GetInteger(PromptIntegerOptions o)
        {
            int v = 0;
            Func<string, string> accept = s =>
            {
                if (!int.TryParse(s, NumberStyles.Integer, inv, out v)) return "Requires an integer value.";
                if (v < o.LowerLimit || v > o.UpperLimit) return "Requires an integer between " + o.LowerLimit + " and " + o.UpperLimit + ".";
                return CheckSign(v, o.AllowNegative, o.AllowZero);
            };
            PromptStatus st = Ask(o.Compose(o.UseDefaultValue ? o.DefaultValue.ToString(inv) : null), o.Keywords,
                o.AllowNone || o.UseDefaultValue, o.AllowArbitraryInput, accept, out string text);
            if (st == PromptStatus.None && o.UseDefaultValue) return new PromptIntegerResult(PromptStatus.OK, null, o.DefaultValue);
            if (st == PromptStatus.OK) return new PromptIntegerResult(st, null, v);
            return new PromptIntegerResult(st, st == PromptStatus.Keyword ? text : null);
        }

        // A number, or a point: the distance from the base point (or from a first point and a second one asked for).
        public PromptDoubleResult GetDistance(string message) => GetDistance(new PromptDistanceOptions(message));
        public PromptDoubleResult GetDistance(PromptDistanceOptions o)
        {
            double v = 0;
            Point3d p = default;
            bool isPoint = false;
            PromptStatus st = Ask(o.Compose(o.UseDefaultValue ? Show(o.DefaultValue) : null), o.Keywords, o.AllowNone || o.UseDefaultValue,
                o.AllowArbitraryInput, s =>
                {
                    if (Number(s, out v)) { isPoint = false; return CheckSign(v, o.AllowNegative, o.AllowZero); }
                    isPoint = TryPoint(s, out p);
                    return isPoint ? null : "Requires numeric distance or two points.";
                }, out string text);
            if (st == PromptStatus.OK && isPoint)
            {
                Point3d from = p, to;
                if (o.UseBasePoint) { from = o.BasePoint; to = p; }
                else
                {
                    _lastPoint = p;
                    PromptPointResult second = AcquirePoint("Specify second point: ", null, false, false);
                    if (second.Status != PromptStatus.OK) return new PromptDoubleResult(second.Status, null);
                    to = second.Value;
                }
                v = o.Only2d ? new Point2d(from.X, from.Y).GetDistanceTo(new Point2d(to.X, to.Y)) : from.DistanceTo(to);
            }
            return NumberResult(st, text, v, o.UseDefaultValue, o.DefaultValue);
        }

        // Degrees (or a point: the direction from the base point), returned in radians.
        public PromptDoubleResult GetAngle(string message) => GetAngle(new PromptAngleOptions(message));
        /// <summary>
        /// Typed numbers are read as decimal degrees whatever the drawing's angle units, base angle
        /// and direction, and a point is refused when no base point is set, whereas AutoCAD applies
        /// those settings and asks for a second point.
        /// </summary>
        public PromptDoubleResult GetAngle(PromptAngleOptions o)
        {
            double v = 0;
            PromptStatus st = Ask(o.Compose(o.UseDefaultValue ? Show(o.DefaultValue * 180 / Math.PI) : null), o.Keywords,
                o.AllowNone || o.UseDefaultValue, o.AllowArbitraryInput, s =>
                {
                    if (Number(s, out double deg)) v = deg * Math.PI / 180;
                    else if (o.UseBasePoint && TryPoint(s, out Point3d p)) v = Math.Atan2(p.Y - o.BasePoint.Y, p.X - o.BasePoint.X);
                    else return "Requires valid numeric angle or second point.";
                    return !o.AllowZero && v == 0 ? "Value must be nonzero." : null;
                }, out string text);
            return NumberResult(st, text, v, o.UseDefaultValue, o.DefaultValue);
        }
    }

    public sealed partial class EditorUserInteraction : IDisposable
    {
        Action _end;
        internal EditorUserInteraction(Action end) { _end = end; }
        public void End() { _end?.Invoke(); _end = null; }
        public void Dispose() => End();
    }
}
