// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }

    public partial struct Handle : IEquatable<Handle>
    {
        long _value;
        public Handle(long value) { _value = value; }
        public long Value => _value;
        public override string ToString() => _value.ToString("X");
        public bool Equals(Handle other) => other._value == _value;
        public override bool Equals(object obj) => obj is Handle h && h._value == _value;
        public override int GetHashCode() => _value.GetHashCode();
        public static bool operator ==(Handle a, Handle b) => a._value == b._value;
        public static bool operator !=(Handle a, Handle b) => a._value != b._value;
    }

    public partial struct ObjectId : IEquatable<ObjectId>, IComparable<ObjectId>
    {
        [NonSerialized] internal Database _db;
        internal long _handle;

        internal ObjectId(Database db, long handle) { _db = db; _handle = handle; }

        public static ObjectId Null => default;
        public bool IsNull => _db == null || _handle == 0;
        public bool IsValid => !IsNull && _db.Lookup(_handle) != null;
        public bool IsErased => Resolve()?.IsErased ?? false;
        /// <summary>
        /// Only the object's own erased flag counts here, whereas AutoCAD also reports an object as
        /// effectively erased when an owner up its chain is erased.
        /// </summary>
        public bool IsEffectivelyErased => IsErased;
        /// <summary>
        /// Resident here means only that the handle still finds an object in the database, whereas
        /// AutoCAD uses it to tell whether the object is loaded in memory.
        /// </summary>
        public bool IsResident => IsValid;
        public Handle Handle => new Handle(IsNull ? 0 : _handle);
        public Database Database => _db;
        /// <summary>
        /// Always the same database as Database here, whereas in AutoCAD it can name the database
        /// an object came from, as with cloned or xref objects.
        /// </summary>
        public Database OriginalDatabase => _db;
        public RXClass ObjectClass => Resolve() is DBObject o ? RXClass.GetClass(o.GetType()) : null;

        internal DBObject Resolve() => IsNull ? null : _db.Lookup(_handle);

        public DBObject GetObject(OpenMode mode) => GetObject(mode, false, false);
        public DBObject GetObject(OpenMode mode, bool openErased) => GetObject(mode, openErased, false);
        public DBObject GetObject(OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (IsNull) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NullObjectId);
            Transaction top = _db.TransactionManager.TopTransaction;
            if (top != null) return top.GetObject(this, mode, openErased, forceOpenOnLockedLayer);
            // With no transaction open, the object is opened directly instead of failing, whereas
            // AutoCAD's ObjectId.GetObject needs a top transaction and throws without one.
            return Transaction.Open(this, mode, openErased);
        }
        [Obsolete] public DBObject Open(OpenMode mode) => GetObject(mode);
        [Obsolete] public DBObject Open(OpenMode mode, bool openErased) => GetObject(mode, openErased);
        [Obsolete] public DBObject Open(OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) => GetObject(mode, openErased, forceOpenOnLockedLayer);

        public bool Equals(ObjectId other) => other._db == _db && other._handle == _handle || other.IsNull && IsNull;
        public override bool Equals(object obj) => obj is ObjectId id && Equals(id);
        public override int GetHashCode() => IsNull ? 0 : _handle.GetHashCode();
        public int CompareTo(ObjectId other) => _handle.CompareTo(other._handle);
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public static bool operator <(ObjectId a, ObjectId b) => a._handle < b._handle;
        public static bool operator >(ObjectId a, ObjectId b) => a._handle > b._handle;
        /// <summary>
        /// Prints the handle in decimal, whereas AutoCAD prints an internal identifier that is not
        /// the handle.
        /// </summary>
        public override string ToString() => "(" + _handle + ")";
    }

    public partial class ObjectIdCollection : IList<ObjectId>, IList
    {
        readonly List<ObjectId> _items = new List<ObjectId>();
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { _items.AddRange(ids); }
        public ObjectId this[int index] { get => _items[index]; set => _items[index] = value; }
        object IList.this[int index] { get => _items[index]; set => _items[index] = (ObjectId)value; }
        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public bool IsFixedSize => false;
        public bool IsSynchronized => false;
        public object SyncRoot => _items;
        public int Add(ObjectId value) { _items.Add(value); return _items.Count - 1; }
        void ICollection<ObjectId>.Add(ObjectId item) => _items.Add(item);
        int IList.Add(object value) => Add((ObjectId)value);
        public void Clear() => _items.Clear();
        public bool Contains(ObjectId value) => _items.Contains(value);
        bool IList.Contains(object value) => value is ObjectId id && Contains(id);
        public void CopyTo(ObjectId[] array, int index) => _items.CopyTo(array, index);
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        public int IndexOf(ObjectId value) => _items.IndexOf(value);
        int IList.IndexOf(object value) => value is ObjectId id ? IndexOf(id) : -1;
        public void Insert(int index, ObjectId value) => _items.Insert(index, value);
        void IList.Insert(int index, object value) => Insert(index, (ObjectId)value);
        public void Remove(ObjectId value) => _items.Remove(value);
        bool ICollection<ObjectId>.Remove(ObjectId item) => _items.Remove(item);
        void IList.Remove(object value) { if (value is ObjectId id) _items.Remove(id); }
        public void RemoveAt(int index) => _items.RemoveAt(index);
        public IEnumerator<ObjectId> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
        public void Dispose() { }
    }

    public partial class DBObjectCollection : IList<DBObject>, IList, IDisposable
    {
        readonly List<DBObject> _items = new List<DBObject>();
        public DBObjectCollection() { }
        public DBObject this[int index] { get => _items[index]; set => _items[index] = value; }
        object IList.this[int index] { get => _items[index]; set => _items[index] = (DBObject)value; }
        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public bool IsFixedSize => false;
        public bool IsSynchronized => false;
        public object SyncRoot => _items;
        public int Add(DBObject value) { _items.Add(value); return _items.Count - 1; }
        void ICollection<DBObject>.Add(DBObject item) => _items.Add(item);
        int IList.Add(object value) => Add((DBObject)value);
        public void Clear() => _items.Clear();
        public bool Contains(DBObject value) => _items.Contains(value);
        bool IList.Contains(object value) => _items.Contains(value as DBObject);
        public void CopyTo(DBObject[] array, int index) => _items.CopyTo(array, index);
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        public int IndexOf(DBObject value) => _items.IndexOf(value);
        int IList.IndexOf(object value) => _items.IndexOf(value as DBObject);
        public void Insert(int index, DBObject value) => _items.Insert(index, value);
        void IList.Insert(int index, object value) => Insert(index, (DBObject)value);
        public void Remove(DBObject value) => _items.Remove(value);
        bool ICollection<DBObject>.Remove(DBObject item) => _items.Remove(item);
        void IList.Remove(object value) => _items.Remove(value as DBObject);
        public void RemoveAt(int index) => _items.RemoveAt(index);
        public IEnumerator<DBObject> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
        public void Dispose() { }
    }

    // DXF names of the object classes (group code 0), as selection filters and ObjectClass.DxfName give them.
    public static partial class DxfNames
    {
        static readonly Dictionary<string, string> names = new Dictionary<string, string>
        {
            ["Polyline"] = "LWPOLYLINE", ["Polyline2d"] = "POLYLINE", ["Polyline3d"] = "POLYLINE", ["DBPoint"] = "POINT",
            ["DBText"] = "TEXT", ["BlockReference"] = "INSERT", ["AttributeReference"] = "ATTRIB",
            ["AttributeDefinition"] = "ATTDEF", ["Table"] = "ACAD_TABLE", ["RasterImage"] = "IMAGE",
            ["RasterImageDef"] = "IMAGEDEF", ["BlockTableRecord"] = "BLOCK_RECORD", ["LayerTableRecord"] = "LAYER",
            ["LinetypeTableRecord"] = "LTYPE", ["TextStyleTableRecord"] = "STYLE", ["RegAppTableRecord"] = "APPID",
            ["ViewTableRecord"] = "VIEW", ["DimStyleTableRecord"] = "DIMSTYLE", ["UcsTableRecord"] = "UCS",
            ["ViewportTableRecord"] = "VPORT", ["DBDictionary"] = "DICTIONARY", ["MlineStyle"] = "MLINESTYLE",
            ["DrawOrderTable"] = "SORTENTSTABLE", ["PolylineVertex3d"] = "VERTEX", ["Vertex2d"] = "VERTEX",
            ["TableStyle"] = "TABLESTYLE",
        };
        public static string Of(Type type) => names.TryGetValue(type.Name, out string n) ? n : type.Name.ToUpperInvariant();
    }
}
