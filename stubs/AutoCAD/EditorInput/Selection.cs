// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.EditorInput): written for the SkaiTopas plug-in.
// Selection from the script (hexadecimal handles or ALL) and selection filters evaluated on the entities.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public partial class SelectionSet : IEnumerable<SelectedObject>
    {
        readonly List<SelectedObject> _items;
        internal SelectionSet(IEnumerable<ObjectId> ids) { _items = ids.Select(id => new SelectedObject(id)).ToList(); }
        public static SelectionSet FromObjectIds(ObjectId[] ids) => new SelectionSet(ids);
        public int Count => _items.Count;
        public SelectedObject this[int index] => _items[index];
        public ObjectId[] GetObjectIds() => _items.Select(s => s.ObjectId).ToArray();
        public IEnumerator<SelectedObject> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
        public override string ToString() => "<Selection set: " + Count + ">";
    }

    public partial class SelectionTextInputEventArgs : EventArgs
    {
        internal SelectionTextInputEventArgs(string input) { Input = input; }
        public string Input { get; }
    }

    public delegate void SelectionTextInputEventHandler(object sender, SelectionTextInputEventArgs e);

    public partial class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }
        public string MessageForRemoval { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool SingleOnly { get; set; }
        public bool AllowDuplicates { get; set; }
        public event SelectionTextInputEventHandler KeywordInput;
        internal void OnKeyword(string input) => KeywordInput?.Invoke(this, new SelectionTextInputEventArgs(input));
    }

    // Group codes: 0 type, 1 text, 2 block/pattern/style name or tag, 6 linetype, 8 layer, 60 visibility,
    // 62 colour, 67 space, 70 polyline flags, 410 layout, 1001 XData application; -4 "<AND"/"<OR"/"<XOR"/"<NOT" groups.
    // Strings match AutoCAD wildcards (* ? # @ . [..] [~..] ~ , `), without regard to case.
    public partial class SelectionFilter
    {
        readonly TypedValue[] _values;
        public SelectionFilter(TypedValue[] value) { _values = (TypedValue[])value.Clone(); }
        public TypedValue[] GetFilter() => (TypedValue[])_values.Clone();

        internal bool Matches(Entity e)
        {
            int i = 0;
            bool r = Group(e, ref i, "AND", null);
            if (i != _values.Length) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "Unbalanced selection filter");
            return r;
        }

        bool Group(Entity e, ref int i, string op, string closer)
        {
            var results = new List<bool>();
            while (i < _values.Length)
            {
                TypedValue tv = _values[i];
                if (tv.TypeCode == (short)DxfCode.Operator)
                {
                    string s = Convert.ToString(tv.Value, CultureInfo.InvariantCulture).Trim().ToUpperInvariant();
                    // Any operator that starts with "<" is taken as a group opener, and any other
                    // that is not a matching closer throws, so AutoCAD's relational tests such as
                    // "<=", ">" or "!=" put before a numeric or point value end in an InvalidInput
                    // exception in this stub, whereas AutoCAD applies them to the value that
                    // follows.
                    if (s.StartsWith("<")) { i++; string name = s.Substring(1); results.Add(Group(e, ref i, name, name + ">")); continue; }
                    if (s.EndsWith(">"))
                    {
                        if (s != closer) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "Unbalanced selection filter");
                        i++;
                        return Combine(op, results);
                    }
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "Unknown filter operator " + s);
                }
                results.Add(Test(e, tv));
                i++;
            }
            if (closer != null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "Unbalanced selection filter");
            return Combine(op, results);
        }

        static bool Combine(string op, List<bool> r)
        {
            switch (op)
            {
                case "AND": return r.All(x => x);
                case "OR": return r.Any(x => x);
                case "XOR": return r.Count(x => x) == 1;
                case "NOT": return !r.All(x => x);
                default: throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "Unknown filter operator " + op);
            }
        }

        static bool Test(Entity e, TypedValue tv)
        {
            foreach (object v in Values(e, tv.TypeCode))
            {
                if (tv.Value is string pattern) { if (v is string s && WcMatch(s, pattern)) return true; }
                else if (v != null && !(v is string) && tv.Value != null
                    && Convert.ToDouble(v, CultureInfo.InvariantCulture) == Convert.ToDouble(tv.Value, CultureInfo.InvariantCulture)) return true;
            }
            return false;
        }

        static IEnumerable<object> Values(Entity e, int code)
        {
            // A group code not listed here gives no value, so a test on it never matches in this
            // stub; for example, a point, height or radius fails, and so does code 70 on anything
            // but a Polyline. AutoCAD filters on the entity's actual DXF groups.
            switch (code)
            {
                case 0: yield return RXClass.GetClass(e.GetType()).DxfName; break;
                case 1:
                    if (e is DBText t) yield return t.TextString;
                    else if (e is MText m) yield return m.Contents;
                    break;
                case 2:
                    if (e is BlockReference br) yield return br.Name;
                    else if (e is AttributeReference ar) yield return ar.Tag;
                    else if (e is Hatch h) yield return h.PatternName;
                    else if (e is Mline ml && ml.Style.Resolve() is MlineStyle st) yield return st.Name;
                    break;
                case 6: yield return e.Linetype; break;
                case 8: yield return e.Layer; break;
                case 60: yield return (short)(e.Visible ? 0 : 1); break;
                case 62: yield return e.ColorIndex; break;
                case 67: yield return (short)(e.OwnerId == e.Database?.ModelSpaceId ? 0 : 1); break;
                case 70: if (e is Polyline pl) yield return (short)((pl.Closed ? 1 : 0) | (pl.Plinegen ? 128 : 0)); break;
                case 410: yield return Editor.LayoutName(e); break;
                case 1001:
                    if (e.XData != null)
                        foreach (TypedValue x in e.XData) if (x.TypeCode == (short)DxfCode.ExtendedDataRegAppName) yield return x.Value;
                    break;
            }
        }

        // AutoCAD's wcmatch: "," separates alternatives, a leading "~" negates one.
        internal static bool WcMatch(string s, string pattern)
        {
            foreach (string alt in SplitAlternatives(pattern))
            {
                bool neg = alt.Length > 1 && alt[0] == '~';
                if (Match(s.ToUpperInvariant(), 0, (neg ? alt.Substring(1) : alt).ToUpperInvariant(), 0) != neg) return true;
            }
            return false;
        }

        static IEnumerable<string> SplitAlternatives(string p)
        {
            int start = 0;
            bool inClass = false;
            for (int i = 0; i < p.Length; i++)
            {
                if (p[i] == '`') { i++; continue; }
                if (p[i] == '[') inClass = true;
                else if (p[i] == ']') inClass = false;
                else if (p[i] == ',' && !inClass) { yield return p.Substring(start, i - start); start = i + 1; }
            }
            yield return p.Substring(start);
        }

        static bool Match(string s, int si, string p, int pi)
        {
            while (pi < p.Length)
            {
                char c = p[pi];
                if (c == '*')
                {
                    for (int k = si; k <= s.Length; k++) if (Match(s, k, p, pi + 1)) return true;
                    return false;
                }
                if (si >= s.Length) return false;
                char ch = s[si];
                switch (c)
                {
                    case '?': break;
                    case '#': if (!char.IsDigit(ch)) return false; break;
                    case '@': if (!char.IsLetter(ch)) return false; break;
                    case '.': if (char.IsLetterOrDigit(ch)) return false; break;
                    case '`': pi++; if (pi >= p.Length || p[pi] != ch) return false; break;
                    case '[':
                        int end = p.IndexOf(']', pi + 2);
                        if (end < 0) { if (ch != c) return false; break; }
                        string set = p.Substring(pi + 1, end - pi - 1);
                        bool negate = set.Length > 1 && set[0] == '~';
                        if (negate) set = set.Substring(1);
                        bool hit = false;
                        for (int k = 0; k < set.Length; k++)
                        {
                            if (k + 2 < set.Length && set[k + 1] == '-') { hit |= ch >= set[k] && ch <= set[k + 2]; k += 2; }
                            else hit |= ch == set[k];
                        }
                        if (hit == negate) return false;
                        pi = end;
                        break;
                    default: if (ch != c) return false; break;
                }
                si++; pi++;
            }
            return si == s.Length;
        }
    }

    public sealed partial class Editor
    {
        ObjectId[] _implied = new ObjectId[0];

        internal static string LayoutName(Entity e)
        {
            if (!(e.OwnerId.Resolve() is BlockTableRecord owner)) return "";
            if (owner.Name.Equals(BlockTableRecord.ModelSpace, StringComparison.OrdinalIgnoreCase)) return "Model";
            return owner.LayoutId.Resolve() is Layout l ? l.LayoutName : "";
        }

        LayerTableRecord LayerOf(Entity e) => Db.FindRecord(Db.LayerTableId, e.Layer).Resolve() as LayerTableRecord;

        // The entity with this hexadecimal handle, if it is in the current space; picking an attribute picks its block.
        Entity Pick(string hex)
        {
            if (!long.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long h)) return null;
            if (!Db.TryGetObjectId(new Handle(h), out ObjectId id) || id.IsErased) return null;
            Entity e = id.Resolve() as Entity;
            if (e is AttributeReference) e = e.OwnerId.Resolve() as Entity;
            return e != null && e.OwnerId == Db.CurrentSpaceId ? e : null;
        }

        static DBObject ByHandle(Database db, string hex)
        {
            if (!long.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long h)) return null;
            return db.TryGetObjectId(new Handle(h), out ObjectId id) && !id.IsErased ? id.Resolve() : null;
        }

        // Without a pick point given, the entity is picked at its start point, insertion point or middle.
        static Point3d PickPointOf(Entity e)
        {
            try
            {
                if (e is Curve c) return c.StartPoint;
                if (e is BlockReference br) return br.Position;
                Extents3d x = e.GeometricExtents;
                return x.MinPoint + (x.MaxPoint - x.MinPoint) / 2;
            }
            catch (System.Exception) { return Point3d.Origin; }
        }

        // "handle" or "handle@x,y[,z]".
        bool SplitPick(string s, out string handles, out Point3d? at)
        {
            at = null;
            int k = s.IndexOf('@');
            handles = k < 0 ? s : s.Substring(0, k);
            if (k < 0) return true;
            bool ok = TryPoint(s.Substring(k + 1), out Point3d p);
            at = p;
            return ok;
        }

        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));
        public PromptEntityResult GetEntity(PromptEntityOptions o)
        {
            while (true)
            {
                Entity picked = null;
                Point3d? at = null;
                PromptStatus st = Ask(o.Compose(null), o.Keywords, o.AllowNone, false, s =>
                {
                    picked = SplitPick(s, out string hex, out at) ? Pick(hex.Trim()) : null;
                    return picked == null ? "*Invalid selection*" : null;
                }, out string text);
                if (st != PromptStatus.OK) return new PromptEntityResult(st, st == PromptStatus.Keyword ? text : null);
                if (!o.AllowObjectOnLockedLayer && LayerOf(picked)?.IsLocked == true) { ScriptInput.WriteLine("\nThe object is on a locked layer."); continue; }
                if (!o.Allows(picked.GetType())) { ScriptInput.WriteLine(o._reject ?? ""); continue; }
                _lastPoint = at ?? PickPointOf(picked);
                return new PromptEntityResult(PromptStatus.OK, null, picked.ObjectId, _lastPoint);
            }
        }

        // "handle" (an entity or attribute in the current space) or "blockref/nested[/deeper...]", each optionally "@x,y".
        public PromptNestedEntityResult GetNestedEntity(string message) => GetNestedEntity(new PromptNestedEntityOptions(message));
        public PromptNestedEntityResult GetNestedEntity(PromptNestedEntityOptions o)
        {
            Entity picked = null;
            Point3d? at = null;
            Matrix3d m = Matrix3d.Identity;
            var containers = new List<ObjectId>();
            PromptStatus st = Ask(o.Compose(null), o.Keywords, o.AllowNone, false, s =>
            {
                picked = null; m = Matrix3d.Identity; containers.Clear();
                if (!SplitPick(s, out string path, out at)) return "*Invalid selection*";
                string[] parts = path.Split('/').Select(x => x.Trim()).ToArray();
                var first = ByHandle(Db, parts[0]) as Entity;
                Entity top = first is AttributeReference ? first?.OwnerId.Resolve() as Entity : first;
                if (top == null || top.OwnerId != Db.CurrentSpaceId) return "*Invalid selection*";
                Entity current = first;
                for (int i = 1; i < parts.Length; i++)
                {
                    var br = current as BlockReference;
                    var next = ByHandle(Db, parts[i]) as Entity;
                    if (br == null || next == null) return "*Invalid selection*";
                    if (next is AttributeReference && next.OwnerId == br.ObjectId) { current = next; if (i == parts.Length - 1) break; return "*Invalid selection*"; }
                    if (next.OwnerId != br.BlockTableRecord) return "*Invalid selection*";
                    m = m * br.BlockTransform;
                    containers.Insert(0, br.ObjectId);
                    current = next;
                }
                picked = current;
                return null;
            }, out string text);
            if (st != PromptStatus.OK) return new PromptNestedEntityResult(st, st == PromptStatus.Keyword ? text : null, transform: Matrix3d.Identity);
            _lastPoint = at ?? PickPointOf(picked).TransformBy(m);
            return new PromptNestedEntityResult(PromptStatus.OK, null, picked.ObjectId, _lastPoint, m, containers.ToArray());
        }

        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions(), null);
        public PromptSelectionResult GetSelection(SelectionFilter filter) => GetSelection(new PromptSelectionOptions(), filter);
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);

        // Each line adds objects (handles, or ALL); a line that adds any ends the prompt, Enter ends it too,
        // a keyword raises KeywordInput and the prompt goes on.
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            var chosen = new List<ObjectId>();
            while (true)
            {
                ScriptInput.Write(options.MessageForAdding ?? "\nSelect objects: ");
                string line = ScriptInput.Next();
                if (line == null) { ScriptInput.WriteLine("*Cancel*"); return new PromptSelectionResult(PromptStatus.Cancel); }
                ScriptInput.WriteLine(line);
                string t = line.Trim();
                if (t.Equals("*Cancel*", StringComparison.OrdinalIgnoreCase)) return new PromptSelectionResult(PromptStatus.Cancel);
                if (t.Length == 0) return chosen.Count > 0 ? new PromptSelectionResult(PromptStatus.OK, new SelectionSet(chosen)) : new PromptSelectionResult(PromptStatus.Error);
                bool all = t.Equals("ALL", StringComparison.OrdinalIgnoreCase) || t.Equals("_ALL", StringComparison.OrdinalIgnoreCase);
                Keyword k = all ? null : options.Keywords.Match(t);
                if (k != null)
                {
                    try { options.OnKeyword(k.GlobalName); }
                    catch (System.Exception) { return new PromptSelectionResult(PromptStatus.Error); }
                    continue;
                }
                List<Entity> found;
                if (all) found = ((BlockTableRecord)Db.CurrentSpaceId.Resolve()).Entities.Where(e => LayerOf(e)?.IsFrozen != true).ToList();
                else
                {
                    found = t.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(Pick).ToList();
                    if (found.Contains(null)) { ScriptInput.WriteLine("*Invalid selection*"); continue; }
                }
                found = found.Distinct().ToList();
                List<Entity> passing;
                try { passing = filter == null ? found : found.Where(filter.Matches).ToList(); }
                catch (Autodesk.AutoCAD.Runtime.Exception) { return new PromptSelectionResult(PromptStatus.Error); }
                ScriptInput.WriteLine(found.Count + " found" + (passing.Count < found.Count ? ", " + (found.Count - passing.Count) + " filtered out" : ""));
                // Objects already chosen are skipped whatever AllowDuplicates says; in AutoCAD
                // that property lets an object appear in the set more than once.
                foreach (Entity e in passing) if (!chosen.Contains(e.ObjectId)) chosen.Add(e.ObjectId);
                // Returning once anything is chosen means one line of handles ends the prompt, as
                // if SingleOnly were always set; AutoCAD keeps asking for more objects until Enter
                // unless SingleOnly is true.
                if (chosen.Count > 0) return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(chosen));
            }
        }

        // Every entity of the drawing's model space and layouts, as AutoCAD's "ssget X" takes them.
        public PromptSelectionResult SelectAll() => SelectAll(null);
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            var bt = (BlockTable)Db.BlockTableId.Resolve();
            var ids = new List<ObjectId>();
            try
            {
                foreach (ObjectId btrId in bt)
                    if (btrId.Resolve() is BlockTableRecord btr && btr.IsLayout)
                        ids.AddRange(btr.Entities.Where(e => filter == null || filter.Matches(e)).Select(e => e.ObjectId));
            }
            catch (Autodesk.AutoCAD.Runtime.Exception) { return new PromptSelectionResult(PromptStatus.Error); }
            return ids.Count > 0 ? new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids)) : new PromptSelectionResult(PromptStatus.Error);
        }

        public PromptSelectionResult SelectImplied()
        {
            var ids = _implied.Where(id => id.IsValid && !id.IsErased).ToArray();
            return ids.Length > 0 ? new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids)) : new PromptSelectionResult(PromptStatus.Error);
        }

        public void SetImpliedSelection(ObjectId[] selectedObjects) { _implied = (ObjectId[])(selectedObjects ?? new ObjectId[0]).Clone(); }
        public void SetImpliedSelection(SelectionSet selectionSet) => SetImpliedSelection(selectionSet?.GetObjectIds());
    }
}
