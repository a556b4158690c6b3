// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
// Database operations: WblockCloneObjects with IdMapping, Purge, LoadLineTypeFile.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial struct IdPair
    {
        ObjectId _key, _value;
        bool _isCloned, _isPrimary, _isOwnerXlated;
        public IdPair(ObjectId key, ObjectId value, bool isCloned, bool isPrimary, bool isOwnerTranslated)
        { _key = key; _value = value; _isCloned = isCloned; _isPrimary = isPrimary; _isOwnerXlated = isOwnerTranslated; }
        public ObjectId Key => _key;
        public ObjectId Value => _value;
        public bool IsCloned => _isCloned;
        public bool IsPrimary => _isPrimary;
        public bool IsOwnerXlated => _isOwnerXlated;
    }

    public partial class IdMapping : IEnumerable<IdPair>, IDisposable
    {
        readonly List<IdPair> _pairs = new List<IdPair>();
        readonly Dictionary<ObjectId, int> _index = new Dictionary<ObjectId, int>();

        public IdMapping() { }

        public IdPair this[ObjectId key] => _index.TryGetValue(key, out int i) ? _pairs[i] : throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound);

        internal bool Contains(ObjectId key) => _index.ContainsKey(key);

        internal void Add(IdPair pair)
        {
            if (_index.TryGetValue(pair.Key, out int i)) _pairs[i] = pair;
            else { _index[pair.Key] = _pairs.Count; _pairs.Add(pair); }
        }

        public IEnumerator<IdPair> GetEnumerator() => _pairs.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        /// <summary>
        /// Does nothing in this stub, whereas AutoCAD's IdMapping releases the native mapping it
        /// wraps.
        /// </summary>
        public void Dispose() { }
    }

    // Visits every ObjectId held in an object's stored fields (lists, nested parts, TypedValues included),
    // leaving out the back pointer to the owner.
    internal static class IdFields
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        static readonly FieldInfo ownerField = typeof(DBObject).GetField("_owner", BindingFlags.Instance | BindingFlags.NonPublic);

        static FieldInfo[] Fields(Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out FieldInfo[] f)) return f;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => !x.IsNotSerialized && x != ownerField && !typeof(Delegate).IsAssignableFrom(x.FieldType)));
                return cache[type] = list.ToArray();
            }
        }

        internal static void Collect(DBObject obj, Action<ObjectId> found) => Walk(obj, id => { found(id); return id; }, false);
        internal static void Translate(DBObject obj, Func<ObjectId, ObjectId> map) => Walk(obj, map, true);

        static object Walk(object v, Func<ObjectId, ObjectId> f, bool write)
        {
            switch (v)
            {
                case null: return null;
                case ObjectId id: return f(id);
                case TypedValue tv: return tv.Value is ObjectId i ? new TypedValue(tv.TypeCode, f(i)) : v;
                case string _: return v;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.Namespace == "Autodesk.AutoCAD.Geometry" || t.Namespace == "Autodesk.AutoCAD.Colors") return v;
            if (v is List<ObjectId> ids)
            {
                for (int i = 0; i < ids.Count; i++) ids[i] = f(ids[i]);
                if (write) ids.RemoveAll(x => x.IsNull);
                return v;
            }
            if (v is IList list)
            {
                for (int i = 0; i < list.Count; i++) { object x = Walk(list[i], f, write); if (write) list[i] = x; }
                return v;
            }
            if (t.Assembly != typeof(DBObject).Assembly) return v;
            foreach (FieldInfo fi in Fields(t)) { object x = Walk(fi.GetValue(v), f, write); if (write) fi.SetValue(v, x); }
            return v;
        }
    }

    // Deep cloning between databases (or within one): the primary objects with what they own, and the
    // records, styles and blocks they refer to; ObjectIds in the copies are carried over by the mapping.
    internal sealed class ObjectCloner
    {
        readonly Database _src, _dst;
        readonly IdMapping _map;
        readonly DuplicateRecordCloning _drc;
        readonly List<(DBObject source, DBObject copy, DBObject replaces)> _work = new List<(DBObject, DBObject, DBObject)>();

        internal ObjectCloner(Database source, Database destination, IdMapping mapping, DuplicateRecordCloning drc)
        { _src = source; _dst = destination; _map = mapping; _drc = drc; }

        static DBObject Copy(DBObject o)
        {
            DBObject c = DwgFormat.Copy(o);
            c._db = null; c._handle = 0; c._erased = false; c._write = true;
            return c;
        }

        internal void ClonePrimary(ObjectId id, DBObject owner, string key = null)
        {
            DBObject src = id.Resolve() ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NullObjectId);
            if (src._db != _src) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.WrongDatabase);
            if (_map.Contains(id)) return;
            ObjectId existing = ObjectId.Null;
            if (owner is SymbolTable table && src is SymbolTableRecord rec)
                existing = !Anonymous(rec) && table.Has(rec._name) ? table[rec._name] : ObjectId.Null;
            else if (owner is DBDictionary dict)
            {
                key = key ?? (src._owner.Resolve() as DBDictionary)?.NameAt(id) ?? (src as Layout)?._name
                    ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
                existing = dict.Contains(key) ? dict.GetAt(key) : ObjectId.Null;
            }
            else if (!(owner is BlockTableRecord && src is Entity))
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);

            if (!existing.IsNull && existing != id)
            {
                if (_drc != DuplicateRecordCloning.Replace) { _map.Add(new IdPair(id, existing, false, true, true)); return; }
                DBObject old = existing.Resolve();
                _map.Add(new IdPair(id, existing, true, true, true));
                if (old is BlockTableRecord oldBlock)
                    foreach (Entity e in oldBlock.Entities.ToList()) e.Erase(true);
                DBObject temp = Copy(src);
                temp._owner = old._owner;
                _work.Add((src, temp, old));
                Follow(src);
                return;
            }

            DBObject copy = Copy(src);
            if (Anonymous(copy)) ((BlockTableRecord)copy)._name = "";
            if (owner is SymbolTable t) t.Add((SymbolTableRecord)copy);
            else if (owner is DBDictionary d) d.SetAt(key, copy);
            else ((BlockTableRecord)owner).AppendEntity((Entity)copy);
            _map.Add(new IdPair(id, copy.ObjectId, true, true, true));
            _work.Add((src, copy, null));
            Follow(src);
        }

        // Anonymous blocks are always copied, under a new *U name.
        static bool Anonymous(DBObject o) => o is BlockTableRecord b && b.IsAnonymous;

        // What an object refers to: ids in its fields, and for entities the layer and linetype named.
        IEnumerable<ObjectId> References(DBObject o)
        {
            var ids = new List<ObjectId>();
            IdFields.Collect(o, ids.Add);
            if (o._xdata != null)
                ids.AddRange(o._xdata.Where(v => v.TypeCode == (short)DxfCode.ExtendedDataRegAppName).Select(v => _src.FindRecord(_src._regAppTable, (string)v.Value)));
            if (o is Entity e)
            {
                ids.Add(_src.FindRecord(_src._layerTable, e._layer));
                if (!e._linetype.Equals("ByLayer", StringComparison.OrdinalIgnoreCase) && !e._linetype.Equals("ByBlock", StringComparison.OrdinalIgnoreCase))
                    ids.Add(_src.FindRecord(_src._linetypeTable, e._linetype));
            }
            return ids;
        }

        void Follow(DBObject src)
        {
            foreach (ObjectId r in References(src))
            {
                if (r.IsNull || r._db != _src || _map.Contains(r)) continue;
                DBObject rs = r.Resolve();
                if (rs == null || rs._erased) continue;
                if (rs._owner == src.ObjectId) { CloneOwned(rs, _map[src.ObjectId].Value); continue; }
                if (rs is BlockTableRecord lb && lb.IsLayout && src is Layout)
                {
                    var blocks = (BlockTable)_dst._blockTable.Resolve();
                    int n = 0;
                    while (blocks.Has(BlockTableRecord.PaperSpace + n)) n++;
                    var copy = (BlockTableRecord)Copy(rs);
                    copy._name = BlockTableRecord.PaperSpace + n;
                    blocks.Add(copy);
                    Cloned(rs, copy);
                }
                else if (rs is SymbolTableRecord rec)
                {
                    var table = (SymbolTable)DestinationTable(rs._owner).Resolve();
                    if (!Anonymous(rec) && table.Has(rec._name)) _map.Add(new IdPair(r, table[rec._name], false, false, true));
                    else
                    {
                        var copy = (SymbolTableRecord)Copy(rs);
                        if (Anonymous(copy)) copy._name = "";
                        table.Add(copy);
                        Cloned(rs, copy);
                    }
                }
                else if (rs._owner.Resolve() is DBDictionary dict && dict._owner == _src._nod)
                {
                    DBDictionary target = DestinationDictionary(((DBDictionary)_src._nod.Resolve()).NameAt(dict.ObjectId));
                    string key = dict.NameAt(r);
                    if (target.Contains(key)) _map.Add(new IdPair(r, target.GetAt(key), false, false, true));
                    else { DBObject copy = Copy(rs); target.SetAt(key, copy); Cloned(rs, copy); }
                }
            }
        }

        void Cloned(DBObject source, DBObject copy)
        {
            _map.Add(new IdPair(source.ObjectId, copy.ObjectId, true, false, true));
            _work.Add((source, copy, null));
            Follow(source);
        }

        void CloneOwned(DBObject source, ObjectId newOwner)
        {
            DBObject copy = Copy(source);
            _dst.AddObject(copy);
            copy._owner = newOwner;
            Cloned(source, copy);
        }

        ObjectId DestinationTable(ObjectId sourceTable)
        {
            Type kind = sourceTable.Resolve().GetType();
            return new[] { _dst._blockTable, _dst._layerTable, _dst._linetypeTable, _dst._textStyleTable, _dst._regAppTable,
                _dst._viewTable, _dst._dimStyleTable, _dst._ucsTable, _dst._viewportTable }.First(id => id.Resolve()?.GetType() == kind);
        }

        DBDictionary DestinationDictionary(string key)
        {
            var nod = (DBDictionary)_dst._nod.Resolve();
            if (nod.Contains(key)) return (DBDictionary)nod.GetAt(key).Resolve();
            var dict = new DBDictionary();
            nod.SetAt(key, dict);
            return dict;
        }

        ObjectId Translate(ObjectId id)
        {
            if (id.IsNull) return id;
            if (_map.Contains(id)) return _map[id].Value;
            return id._db == _dst ? id : ObjectId.Null;
        }

        // Carries the ids of every copy over to the destination; a replaced object takes its copy's state.
        internal void Finish()
        {
            foreach (var (source, copy, replaces) in _work)
            {
                IdFields.Translate(copy, Translate);
                if (replaces != null)
                {
                    replaces.Touch();
                    DwgFormat.Restore(replaces, DwgFormat.State(copy));
                }
                else if (copy is Layout layout)
                {
                    layout._tabOrder = _dst.Layouts.Where(l => l != layout && !l._erased).Select(l => l._tabOrder).DefaultIfEmpty(0).Max() + 1;
                }
            }
        }
    }

    public sealed partial class Database
    {
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            DBObject owner = id.Resolve() ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NullObjectId);
            var cloner = new ObjectCloner(this, owner._db, mapping ?? throw new ArgumentNullException(nameof(mapping)), cloning);
            foreach (ObjectId source in identifiers) cloner.ClonePrimary(source, owner);
            // deferTranslation is ignored here, so the ids in the copies are translated before
            // this call returns. In AutoCAD, passing true leaves that translation for later.
            cloner.Finish();
        }

        // Takes out of the collection every id that something in the drawing still refers to; what stays can be erased.
        public void Purge(ObjectIdCollection ids)
        {
            var candidates = new HashSet<ObjectId>(ids.Cast<ObjectId>());
            var used = new HashSet<ObjectId> { _clayer, _celtype, _textstyle, _cmlstyle, _dimstyle };
            var layers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var linetypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DBObject o in AllObjects)
            {
                if (o._erased || o._owner.Resolve() is DBObject owner && owner._erased) continue;
                ObjectId self = o.ObjectId;
                IdFields.Collect(o, r => { if (candidates.Contains(r) && r != self && r.Resolve()?._owner != self) used.Add(r); });
                if (o is Entity e) { layers.Add(e._layer); linetypes.Add(e._linetype); }
            }
            foreach (string n in layers) used.Add(FindRecord(_layerTable, n));
            foreach (string n in linetypes) used.Add(FindRecord(_linetypeTable, n));
            for (int i = ids.Count - 1; i >= 0; i--)
                if (used.Contains(ids[i]) || !Purgeable(ids[i].Resolve())) ids.RemoveAt(i);
        }

        // Records AutoCAD never purges.
        static bool Purgeable(DBObject o)
        {
            string name = o is SymbolTableRecord r ? r._name : o is TableStyle ts ? ts.Name : o?._owner.Resolve() is DBDictionary d ? d.NameAt(o.ObjectId) : null;
            if (o == null || o._erased) return false;
            if (o is BlockTableRecord b) return !b.IsLayout;
            if (o is LayerTableRecord) return !new[] { "0", "Defpoints" }.Contains(name, StringComparer.OrdinalIgnoreCase);
            if (o is LinetypeTableRecord) return !new[] { "ByLayer", "ByBlock", "Continuous" }.Contains(name, StringComparer.OrdinalIgnoreCase);
            if (o is Layout) return false;
            return !string.Equals(name, "Standard", StringComparison.OrdinalIgnoreCase);
        }

        // Reads a linetype from an AutoCAD .lin file ("*NAME,description" then "A,dash,gap,..."); the file is
        // looked for as given, then beside the drawing, the program and the loaded assemblies.
        public void LoadLineTypeFile(string linetypeName, string filename)
        {
            string path = FindSupportFile(filename) ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.FileNotFound, "eFileNotFound: " + filename);
            var table = (LinetypeTable)_linetypeTable.Resolve();
            bool all = linetypeName == "*";
            bool found = false;
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                string header = lines[i].Trim();
                if (!header.StartsWith("*")) continue;
                int comma = header.IndexOf(',');
                string name = (comma < 0 ? header.Substring(1) : header.Substring(1, comma - 1)).Trim();
                if (!all && !string.Equals(name, linetypeName, StringComparison.OrdinalIgnoreCase)) continue;
                if (table.Has(name))
                {
                    if (all) continue;
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateRecordName);
                }
                string pattern = i + 1 < lines.Length ? lines[i + 1].Trim() : "";
                var rec = new LinetypeTableRecord { _name = name, _asciiDescription = comma < 0 ? "" : header.Substring(comma + 1).Trim() };
                // Complex [ ... ] elements are skipped, so the record keeps only the dashes and
                // gaps. AutoCAD loads the text or shape such an element names, along with its
                // style, scale, rotation and offsets.
                foreach (string item in SplitPattern(pattern).Skip(1))
                    if (!item.StartsWith("[") && double.TryParse(item, NumberStyles.Float, CultureInfo.InvariantCulture, out double dash))
                        rec._dashes.Add(dash);
                rec._patternLength = rec._dashes.Sum(d => Math.Abs(d));
                table.Add(rec);
                found = true;
                if (!all) break;
            }
            if (!found && !all) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, "eUndefinedLineType: " + linetypeName);
        }

        // The pattern's items; a complex element [ ... ] stays one item.
        static IEnumerable<string> SplitPattern(string line)
        {
            int depth = 0, start = 0;
            for (int i = 0; i <= line.Length; i++)
            {
                if (i == line.Length || line[i] == ',' && depth == 0) { yield return line.Substring(start, i - start).Trim(); start = i + 1; }
                else if (line[i] == '[') depth++;
                else if (line[i] == ']') depth--;
            }
        }

        string FindSupportFile(string name)
        {
            if (File.Exists(name)) return Path.GetFullPath(name);
            var dirs = new List<string> { Environment.CurrentDirectory, AppDomain.CurrentDomain.BaseDirectory };
            if (!string.IsNullOrEmpty(_filename)) dirs.Add(Path.GetDirectoryName(_filename));
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                try { if (!a.IsDynamic && !string.IsNullOrEmpty(a.Location)) dirs.Add(Path.GetDirectoryName(a.Location)); }
                catch (NotSupportedException) { }
            }
            return dirs.Select(d => Path.Combine(d, name)).FirstOrDefault(File.Exists);
        }
    }
}
