// Stand-in for the AutoCAD program: written for the SkaiTopas plug-in.
//
//   AcadHost.exe [--open drawing] script.scr
//
// Opens a new drawing (or the given one), loads SkaiTopas.dll from this program's folder as NETLOAD does
// (creates each IExtensionApplication and calls Initialize; registers [CommandMethod]s by global name and
// [LispFunction]s), runs the script, then closes the drawings, calls Terminate and exits 0.
//
// Script, one input per line:
//   At "Command:"  a command name, any case, with optional "_" / "." prefixes (_.PLINE); whatever follows the
//                  first space is the command's first input ("SAVEAS out.dwg", "ZOOM E"). Blank lines are skipped.
//                  Or a LISP call: (name "text" 1.5 2 T nil '(1 2)) - its value is printed.
//   At a prompt    point       x,y[,z] or @dx,dy[,dz] (from the last point); z defaults to the elevation
//                  number      1.5, 7 (angles in degrees)
//                  text        the whole line; a keyword by its global or local name, its leading capitals
//                              (SAveas: SA) or a unique prefix, any case
//                  entity      hexadecimal handle, optionally handle@x,y to give the pick point
//                  nested      handle, or blockref/nested[/deeper] for an entity inside a block (handles of the
//                              block definition's entities), optionally @x,y
//                  selection   handles separated by spaces, or ALL; a line that adds objects ends the selection,
//                              a keyword line raises KeywordInput and the selection goes on
//                  (empty)     Enter
//                  *Cancel*    Esc; the end of the script is Esc as well
//   Text a command queues with SendStringToExecute runs next, before the next script line.
//
// The host's own commands: _.PLINE (points, C closes, U undoes, Enter ends), _.MLINE/_.ML (the same, current
// multiline style), ._ZOOM (E or A: extents), _.LAYOUT (T: template drawing, then layout names separated by
// commas), LIST (every entity of model space), SAVEAS path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AcadHost
{
    static class Program
    {
        static readonly Dictionary<string, (MethodInfo method, CommandFlags flags)> commands = new Dictionary<string, (MethodInfo, CommandFlags)>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, MethodInfo> lispFunctions = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(Document, Type), object> instances = new Dictionary<(Document, Type), object>();
        static readonly List<IExtensionApplication> applications = new List<IExtensionApplication>();
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        static int Main(string[] args)
        {
            string open = null, script = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--open" && i + 1 < args.Length) open = args[++i];
                else script = args[i];
            }
            if (script == null)
            {
                Console.Error.WriteLine("Usage: AcadHost.exe [--open drawing] script.scr");
                return 2;
            }
            ScriptInput.Enqueue(File.ReadAllLines(script, Encoding.UTF8));

            DocumentCollection docs = Application.DocumentManager;
            Document doc;
            try { doc = open != null ? docs.Open(open, false) : docs.Add(""); }
            catch (System.Exception e) { Report(e); return 1; }
            Say("Drawing: " + doc.Name);
            Load(Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "SkaiTopas.dll"));
            Run();

            foreach (Document d in docs.Cast<Document>().ToList()) docs.Close(d);
            foreach (IExtensionApplication app in applications)
            {
                try { app.Terminate(); }
                catch (System.Exception e) { Report(e); }
            }
            ScriptInput.Output.Flush();
            return 0;
        }

        static void Say(string text) => ScriptInput.WriteLine("\n" + text);

        static void Report(System.Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Say("; error: " + e.GetType().FullName + ": " + e.Message);
        }

        // As NETLOAD: every IExtensionApplication is created and initialised, every command and LISP function registered.
        static void Load(string path)
        {
            Say("NETLOAD " + path);
            Assembly asm;
            Type[] types;
            try
            {
                asm = Assembly.LoadFrom(path);
                types = asm.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
                Say("; " + e.Types.Count(t => t == null) + " types could not be loaded: " + e.LoaderExceptions.FirstOrDefault()?.Message);
            }
            catch (System.Exception e) { Report(e); return; }

            foreach (Type t in types.Where(IsApplication))
            {
                try
                {
                    var app = (IExtensionApplication)Activator.CreateInstance(t, true);
                    applications.Add(app);
                    app.Initialize();
                }
                catch (System.Exception e) { Say(t.FullName + ".Initialize:"); Report(e); }
            }

            int unloadable = 0;
            foreach (Type t in types)
            {
                MethodInfo[] methods;
                try { methods = t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly); }
                catch (TypeLoadException) { unloadable++; continue; }
                foreach (MethodInfo m in methods)
                {
                    try
                    {
                        foreach (CommandMethodAttribute a in m.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                            if (commands.ContainsKey(a.GlobalName)) Say("; duplicate command " + a.GlobalName + " in " + t.FullName);
                            else commands[a.GlobalName] = (m, a.Flags);
                        foreach (LispFunctionAttribute a in m.GetCustomAttributes(typeof(LispFunctionAttribute), false))
                            lispFunctions[a.GlobalName] = m;
                    }
                    catch (System.Exception e) { Report(e); }
                }
            }
            if (unloadable > 0) Say("; " + unloadable + " more types could not be loaded.");
            Say("Registered commands (" + commands.Count + "):");
            SayList(commands.Keys);
            Say("Registered LISP functions (" + lispFunctions.Count + "):");
            SayList(lispFunctions.Keys);
        }

        // A type that can't be loaded (one with a field of a type missing here) is left out.
        static bool IsApplication(Type t)
        {
            try { return typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface; }
            catch (System.Exception) { return false; }
        }

        static void SayList(IEnumerable<string> names)
        {
            var line = new StringBuilder();
            foreach (string n in names.OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
            {
                if (line.Length > 0 && line.Length + n.Length > 100) { ScriptInput.WriteLine(line.ToString()); line.Clear(); }
                line.Append(line.Length > 0 ? " " : "").Append(n.ToUpperInvariant());
            }
            if (line.Length > 0) ScriptInput.WriteLine(line.ToString());
        }

        static void Run()
        {
            DocumentCollection docs = Application.DocumentManager;
            while (docs.MdiActiveDocument != null)
            {
                Document doc = docs.MdiActiveDocument;
                if (doc.PendingCommands.Count > 0)
                {
                    ScriptInput.EnqueueFirst(doc.PendingCommands.ToList());
                    doc.PendingCommands.Clear();
                }
                ScriptInput.Write("\nCommand: ");
                string line = ScriptInput.Next();
                if (line == null) { ScriptInput.WriteLine(""); return; }
                ScriptInput.WriteLine(line);
                line = line.Trim();
                if (line.Length == 0) continue;
                if (line.StartsWith("(")) { Lisp(doc, line); continue; }
                int space = line.IndexOfAny(new[] { ' ', '\t' });
                // The whole rest of the line, spaces included, becomes one input. In an AutoCAD
                // script, by contrast, a space acts as Enter.
                if (space > 0) ScriptInput.EnqueueFirst(new[] { line.Substring(space + 1).Trim() });
                Command(doc, space > 0 ? line.Substring(0, space) : line);
            }
        }

        // A "." prefix asks for the host's own command even where the plug-in defines one of that name.
        static void Command(Document doc, string typed)
        {
            string prefix = new string(typed.TakeWhile(c => c == '_' || c == '.').ToArray());
            string name = typed.Substring(prefix.Length).ToUpperInvariant();
            Action<Document> own = OwnCommand(name);
            if ((prefix.IndexOf('.') >= 0 || !commands.ContainsKey(name)) && own != null) { Execute(doc, name, own); return; }
            if (!commands.TryGetValue(name, out var cmd)) { Say("Unknown command \"" + name + "\"."); return; }
            if ((cmd.flags & CommandFlags.UsePickSet) == 0) doc.Editor.SetImpliedSelection(new ObjectId[0]);
            Execute(doc, name, d => cmd.method.Invoke(cmd.method.IsStatic ? null : Instance(d, cmd.method.DeclaringType), null));
        }

        static bool Execute(Document doc, string name, Action<Document> body)
        {
            doc.CommandInProgress = name;
            try { body(doc); return true; }
            catch (System.Exception e) { Report(e); return false; }
            finally { doc.CommandInProgress = ""; }
        }

        // As AutoCAD: one instance of a command class per document.
        static object Instance(Document doc, Type type)
        {
            if (!instances.TryGetValue((doc, type), out object o)) instances[(doc, type)] = o = Activator.CreateInstance(type, true);
            return o;
        }

        static Action<Document> OwnCommand(string name)
        {
            switch (name)
            {
                case "PLINE": case "PL": return Pline;
                case "MLINE": case "ML": return Mline;
                case "ZOOM": case "Z": return Zoom;
                case "LAYOUT": case "LO": return Layout;
                case "LIST": case "LI": return List;
                case "SAVEAS": return SaveAs;
                default: return null;
            }
        }

        // ---- LISP ----

        static void Lisp(Document doc, string text)
        {
            try
            {
                int pos = 0;
                List<object> call = ReadList(text, ref pos);
                if (call.Count == 0 || !(call[0] is Symbol fn)) throw new FormatException("bad function");
                if (!lispFunctions.TryGetValue(fn.Name, out MethodInfo m)) { Say("; error: no function definition: " + fn.Name.ToUpperInvariant()); return; }
                var rb = new ResultBuffer();
                foreach (object a in call.Skip(1)) AddLisp(rb, a);
                object result = null;
                if (Execute(doc, "(" + fn.Name + ")", d => result = m.Invoke(m.IsStatic ? null : Instance(d, m.DeclaringType),
                    new object[] { call.Count > 1 ? rb : null })))
                    ScriptInput.WriteLine(LispText(result));
            }
            catch (FormatException e) { Say("; error: malformed list: " + e.Message); }
        }

        sealed class Symbol { public string Name; }

        static List<object> ReadList(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
            if (pos >= s.Length || s[pos] != '(') throw new FormatException("( expected");
            pos++;
            var items = new List<object>();
            while (true)
            {
                while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
                if (pos >= s.Length) throw new FormatException(") expected");
                char c = s[pos];
                if (c == ')') { pos++; return items; }
                // The quote is skipped, so '(1 2) and (1 2) are read alike and both are passed as
                // a list. AutoLISP would evaluate the unquoted (1 2) as a call and fail with bad
                // function.
                if (c == '\'') { pos++; continue; }
                if (c == '(') { items.Add(ReadList(s, ref pos)); continue; }
                if (c == '"')
                {
                    var sb = new StringBuilder();
                    for (pos++; pos < s.Length && s[pos] != '"'; pos++)
                    {
                        if (s[pos] == '\\' && pos + 1 < s.Length)
                        {
                            pos++;
                            sb.Append(s[pos] == 'n' ? '\n' : s[pos] == 't' ? '\t' : s[pos]);
                        }
                        else sb.Append(s[pos]);
                    }
                    if (pos >= s.Length) throw new FormatException("\" expected");
                    pos++;
                    items.Add(sb.ToString());
                    continue;
                }
                int start = pos;
                while (pos < s.Length && !char.IsWhiteSpace(s[pos]) && s[pos] != '(' && s[pos] != ')') pos++;
                string atom = s.Substring(start, pos - start);
                if (long.TryParse(atom, NumberStyles.Integer, inv, out long l)) items.Add(l);
                else if (double.TryParse(atom, NumberStyles.Float, inv, out double d)) items.Add(d);
                else items.Add(new Symbol { Name = atom });
            }
        }

        // Arguments as AutoCAD passes them: text, reals, 16- or 32-bit integers, T, nil, lists; an unset symbol is nil.
        static void AddLisp(ResultBuffer rb, object a)
        {
            switch (a)
            {
                case string s: rb.Add(new TypedValue((int)LispDataType.Text, s)); break;
                case double d: rb.Add(new TypedValue((int)LispDataType.Double, d)); break;
                case long l when l >= short.MinValue && l <= short.MaxValue: rb.Add(new TypedValue((int)LispDataType.Int16, (short)l)); break;
                case long l: rb.Add(new TypedValue((int)LispDataType.Int32, (int)l)); break;
                case Symbol sym when sym.Name.Equals("T", StringComparison.OrdinalIgnoreCase): rb.Add(new TypedValue((int)LispDataType.T_atom)); break;
                // Any symbol other than T goes in as nil, even where AutoLISP would pass the value
                // that symbol is set to.
                case Symbol _: rb.Add(new TypedValue((int)LispDataType.Nil)); break;
                case List<object> list:
                    rb.Add(new TypedValue((int)LispDataType.ListBegin));
                    foreach (object x in list) AddLisp(rb, x);
                    rb.Add(new TypedValue((int)LispDataType.ListEnd));
                    break;
            }
        }

        static string LispText(object v)
        {
            switch (v)
            {
                case null: return "nil";
                case string s: return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                case bool b: return b ? "T" : "nil";
                case double d: return d == Math.Floor(d) && Math.Abs(d) < 1e15 ? d.ToString("0.0", inv) : d.ToString("R", inv);
                case Point3d p: return "(" + LispText(p.X) + " " + LispText(p.Y) + " " + LispText(p.Z) + ")";
                // This shows the handle. AutoCAD shows the entity name, a per-session value that
                // differs from the handle.
                case ObjectId id: return "<Entity name: " + id.Handle + ">";
                case SelectionSet ss: return "<Selection set: " + ss.Count + ">";
                case ResultBuffer rb:
                    var sb = new StringBuilder("(");
                    foreach (TypedValue tv in rb)
                    {
                        if (tv.TypeCode == (short)LispDataType.ListEnd) { sb.Length -= sb[sb.Length - 1] == ' ' ? 1 : 0; sb.Append(") "); continue; }
                        sb.Append(tv.TypeCode == (short)LispDataType.ListBegin ? "(" : tv.TypeCode == (short)LispDataType.T_atom ? "T "
                            : tv.TypeCode == (short)LispDataType.Nil ? "nil " : LispText(tv.Value) + " ");
                    }
                    return sb.ToString().TrimEnd() + ")";
                case IFormattable f: return f.ToString(null, inv);
                default: return v.ToString();
            }
        }

        // ---- The host's own commands ----

        // Points (C closes, U drops the last point, Enter or Esc ends); the polyline takes the drawing's current
        // layer, colour, linetype, width (PLINEWID), elevation, thickness and PLINEGEN.
        static void Pline(Document doc)
        {
            Database db = doc.Database;
            doc.Editor.WriteMessage("\nCurrent line-width is " + Num(db.Plinewid));
            // The prompt offers only Close and Undo. AutoCAD's PLINE also offers Arc, Halfwidth,
            // Length and Width at its next-point prompt.
            List<Point3d> pts = Points(doc.Editor, 2, out bool closed);
            if (pts.Count < 2) return;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var pl = new Polyline();
                pl.SetDatabaseDefaults(db);
                for (int i = 0; i < pts.Count; i++) pl.AddVertexAt(i, new Point2d(pts[i].X, pts[i].Y), 0, db.Plinewid, db.Plinewid);
                pl.Closed = closed;
                pl.Elevation = pts[0].Z;
                pl.Thickness = db.Thickness;
                pl.Plinegen = db.Plinegen;
                Append(db, tr, pl);
                tr.Commit();
            }
        }

        // Close is offered from the given number of points on.
        static List<Point3d> Points(Editor ed, int closeAfter, out bool closed)
        {
            closed = false;
            var pts = new List<Point3d>();
            PromptPointResult r = ed.GetPoint("\nSpecify start point: ");
            if (r.Status != PromptStatus.OK) return pts;
            pts.Add(r.Value);
            while (true)
            {
                var o = new PromptPointOptions("\nSpecify next point or ") { AllowNone = true };
                if (pts.Count >= closeAfter) o.Keywords.Add("Close");
                o.Keywords.Add("Undo");
                r = ed.GetPoint(o);
                if (r.Status == PromptStatus.OK) pts.Add(r.Value);
                else if (r.Status == PromptStatus.Keyword && r.StringResult == "Undo") { if (pts.Count > 1) pts.RemoveAt(pts.Count - 1); }
                else { closed = r.Status == PromptStatus.Keyword; return pts; }
            }
        }

        static void Append(Database db, Transaction tr, Entity e)
        {
            var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            space.AppendEntity(e);
            tr.AddNewlyCreatedDBObject(e, true);
        }

        // A multiline through the points with the current multiline style, scale and justification.
        static void Mline(Document doc)
        {
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectId styleId = db.CmlstyleID;
                if (styleId.IsNull)
                {
                    var styles = (DBDictionary)tr.GetObject(db.MLStyleDictionaryId, OpenMode.ForRead);
                    if (styles.Contains("Standard")) styleId = styles.GetAt("Standard");
                }
                string styleName = styleId.IsNull ? "" : ((MlineStyle)tr.GetObject(styleId, OpenMode.ForRead)).Name;
                doc.Editor.WriteMessage("\nCurrent settings: Justification = " + (MlineJustification)db.Cmljust + ", Scale = " + Num(db.Cmlscale) + ", Style = " + styleName);
                List<Point3d> pts = Points(doc.Editor, 3, out bool closed);
                if (pts.Count < 2 || styleId.IsNull) return;
                var ml = new Mline();
                ml.SetDatabaseDefaults(db);
                ml.Style = styleId;
                ml.Scale = db.Cmlscale;
                ml.Justification = (MlineJustification)db.Cmljust;
                ml.Normal = Vector3d.ZAxis;
                foreach (Point3d p in pts) ml.AppendSegment(p);
                ml.IsClosed = closed;
                Append(db, tr, ml);
                tr.Commit();
            }
        }

        // Extents (or All): the view takes in every entity of the current space, keeping the view's proportions.
        static void Zoom(Document doc)
        {
            var o = new PromptKeywordOptions("\nSpecify corner of window, enter a scale factor (nX or nXP), or\n[All/Center/Dynamic/Extents/Previous/Scale/Window/Object] <real time>: ")
            { AllowNone = true, AppendKeywordsToMessage = false };
            foreach (string k in new[] { "All", "Center", "Dynamic", "Extents", "Previous", "Scale", "Window", "Object" }) o.Keywords.Add(k);
            PromptResult r = doc.Editor.GetKeywords(o);
            if (r.Status != PromptStatus.OK) return;
            // All is handled the same as Extents here. In AutoCAD, ZOOM All shows the larger of
            // the drawing limits and the extents, and the other options work as well.
            if (r.StringResult != "Extents" && r.StringResult != "All") { Say("ZOOM " + r.StringResult + " is not available in this host."); return; }
            Database db = doc.Database;
            Extents3d? ext = null;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead))
                {
                    try
                    {
                        Extents3d x = ((Entity)tr.GetObject(id, OpenMode.ForRead)).GeometricExtents;
                        if (ext == null) ext = x; else { Extents3d all = ext.Value; all.AddExtents(x); ext = all; }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception) { }
                }
                tr.Commit();
            }
            if (ext == null) return;
            db.Extmin = ext.Value.MinPoint;
            db.Extmax = ext.Value.MaxPoint;
            ViewTableRecord view = doc.Editor.GetCurrentView();
            double w = ext.Value.MaxPoint.X - ext.Value.MinPoint.X, h = ext.Value.MaxPoint.Y - ext.Value.MinPoint.Y;
            double aspect = view.Width / view.Height;
            if (w > h * aspect) h = w / aspect; else w = h * aspect;
            view.CenterPoint = new Point2d((ext.Value.MinPoint.X + ext.Value.MaxPoint.X) / 2, (ext.Value.MinPoint.Y + ext.Value.MaxPoint.Y) / 2);
            view.Width = w;
            view.Height = h;
            doc.Editor.SetCurrentView(view);
            Say("View: center " + Num(view.CenterPoint.X) + "," + Num(view.CenterPoint.Y) + ", width " + Num(w) + ", height " + Num(h));
        }

        // Option Template: the named layouts of a template drawing are copied in with their paper space content.
        static void Layout(Document doc)
        {
            var o = new PromptKeywordOptions("\nEnter layout option [Copy/Delete/New/Template/Rename/SAveas/Set/?] <set>: ") { AllowNone = true, AppendKeywordsToMessage = false };
            foreach (string k in new[] { "Copy", "Delete", "New", "Template", "Rename", "SAveas", "Set", "?" }) o.Keywords.Add(k);
            PromptResult r = doc.Editor.GetKeywords(o);
            if (r.Status != PromptStatus.OK) return;
            if (r.StringResult != "Template") { Say("LAYOUT " + r.StringResult + " is not available in this host."); return; }
            PromptResult file = doc.Editor.GetString(new PromptStringOptions("\nEnter template file name: ") { AllowSpaces = true });
            if (file.Status != PromptStatus.OK || file.StringResult.Length == 0) return;
            PromptResult names = doc.Editor.GetString(new PromptStringOptions("\nEnter layout name(s): ") { AllowSpaces = true });
            if (names.Status != PromptStatus.OK || names.StringResult.Length == 0) return;

            Database db = doc.Database;
            using (var source = new Database(false, true))
            {
                source.ReadDwgFile(file.StringResult, FileShare.Read, true, null);
                source.CloseInput(true);
                foreach (string name in names.StringResult.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0))
                    CopyLayout(source, db, name);
            }
        }

        static void CopyLayout(Database source, Database db, string name)
        {
            ObjectId layoutId;
            using (Transaction st = source.TransactionManager.StartTransaction())
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var srcLayouts = (DBDictionary)st.GetObject(source.LayoutDictionaryId, OpenMode.ForRead);
                var layouts = (DBDictionary)tr.GetObject(db.LayoutDictionaryId, OpenMode.ForRead);
                if (!srcLayouts.Contains(name)) { Say("Layout \"" + name + "\" not found in the template."); return; }
                if (layouts.Contains(name)) { Say("Layout \"" + name + "\" already exists."); return; }
                layoutId = srcLayouts.GetAt(name);
            }
            // The layout is cloned with its paper space block and everything on it.
            source.WblockCloneObjects(new ObjectIdCollection(new[] { layoutId }), db.LayoutDictionaryId, new IdMapping(), DuplicateRecordCloning.Ignore, false);
            Say("Layout \"" + name + "\" created from the template.");
        }

        // Every entity of model space: type, handle, layer, main geometry, attributes and XData.
        static void List(Document doc)
        {
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(db.ModelSpaceId, OpenMode.ForRead);
                // No selection is asked for; every entity of model space is listed. AutoCAD's LIST
                // prompts for objects and lists only those selected.
                foreach (ObjectId id in ms)
                {
                    var e = (Entity)tr.GetObject(id, OpenMode.ForRead);
                    Say(id.ObjectClass.DxfName + "  Handle = " + e.Handle + "  Layer: \"" + e.Layer + "\"");
                    foreach (string line in Describe(e, tr)) ScriptInput.WriteLine("    " + line);
                    if (e.XData != null)
                        ScriptInput.WriteLine("    XData: " + string.Join(" ", e.XData.AsArray().Select(tv => "(" + tv.TypeCode + " . " + LispText(tv.Value) + ")")));
                }
                tr.Commit();
            }
        }

        static IEnumerable<string> Describe(Entity e, Transaction tr)
        {
            switch (e)
            {
                case Line l:
                    yield return "from point " + Pt(l.StartPoint);
                    yield return "to point   " + Pt(l.EndPoint);
                    break;
                case Polyline pl:
                    yield return (pl.Closed ? "Closed" : "Open") + ", elevation " + Num(pl.Elevation) + ", length " + Num(pl.Length) + (pl.Closed ? ", area " + Num(pl.Area) : "");
                    for (int i = 0; i < pl.NumberOfVertices; i++)
                        yield return "at point " + Pt(pl.GetPoint3dAt(i)) + (pl.GetBulgeAt(i) != 0 ? "  bulge " + Num(pl.GetBulgeAt(i)) : "")
                            + (pl.GetStartWidthAt(i) != 0 || pl.GetEndWidthAt(i) != 0 ? "  width " + Num(pl.GetStartWidthAt(i)) + "/" + Num(pl.GetEndWidthAt(i)) : "");
                    break;
                case Polyline2d _:
                case Polyline3d _:
                    var c3 = (Curve)e;
                    yield return c3.Closed ? "Closed" : "Open";
                    for (int i = 0; i <= (int)Math.Round(c3.EndParam) - (c3.Closed ? 1 : 0); i++) yield return "at point " + Pt(c3.GetPointAtParameter(i));
                    break;
                case Circle c:
                    yield return "center " + Pt(c.Center) + "  radius " + Num(c.Radius);
                    break;
                case Arc a:
                    yield return "center " + Pt(a.Center) + "  radius " + Num(a.Radius) + "  start angle " + Num(a.StartAngle * 180 / Math.PI) + "  end angle " + Num(a.EndAngle * 180 / Math.PI);
                    break;
                case DBPoint p:
                    yield return "at point " + Pt(p.Position);
                    break;
                case AttributeDefinition ad:
                    yield return "tag " + ad.Tag + "  text \"" + ad.TextString + "\"  at " + Pt(ad.Position);
                    break;
                case DBText t:
                    yield return "text \"" + t.TextString + "\"  at " + Pt(t.Position) + "  height " + Num(t.Height) + "  rotation " + Num(t.Rotation * 180 / Math.PI);
                    break;
                case MText mt:
                    yield return "text \"" + mt.Contents + "\"  at " + Pt(mt.Location) + "  height " + Num(mt.TextHeight);
                    break;
                case BlockReference br:
                    yield return "block " + br.Name + "  at " + Pt(br.Position) + "  rotation " + Num(br.Rotation * 180 / Math.PI)
                        + "  scale " + Num(br.ScaleFactors.X) + "," + Num(br.ScaleFactors.Y) + "," + Num(br.ScaleFactors.Z);
                    foreach (ObjectId aid in br.AttributeCollection)
                    {
                        var ar = (AttributeReference)tr.GetObject(aid, OpenMode.ForRead);
                        yield return ar.Tag + "=" + ar.TextString;
                    }
                    break;
                case Hatch h:
                    yield return "pattern " + h.PatternName + "  loops " + h.NumberOfLoops + "  area " + Num(h.Area);
                    break;
                case Mline ml:
                    yield return "style " + ((MlineStyle)tr.GetObject(ml.Style, OpenMode.ForRead)).Name + (ml.IsClosed ? "  closed" : "");
                    for (int i = 0; i < ml.NumberOfVertices; i++) yield return "at point " + Pt(ml.VertexAt(i));
                    break;
                case Region rg:
                    yield return "area " + Num(rg.Area);
                    break;
                default:
                    Extents3d? x = e.Bounds;
                    if (x != null) yield return "extents " + Pt(x.Value.MinPoint) + " - " + Pt(x.Value.MaxPoint);
                    break;
            }
        }

        static void SaveAs(Document doc)
        {
            Database db = doc.Database;
            string current = db.Filename.Length > 0 ? db.Filename : Path.GetFullPath(doc.Name);
            PromptResult r = doc.Editor.GetString(new PromptStringOptions("\nSave drawing as") { AllowSpaces = true, DefaultValue = current, UseDefaultValue = true });
            if (r.Status != PromptStatus.OK) return;
            db.SaveAs(r.StringResult, DwgVersion.Current);
            doc.Name = Path.GetFullPath(r.StringResult);
        }

        internal static string Num(double d) => d.ToString("0.####", inv);
        internal static string Pt(Point3d p) => "X=" + Num(p.X) + " Y=" + Num(p.Y) + " Z=" + Num(p.Z);
    }
}
