// Stand-in for AutoCAD's managed API (Autodesk.Gis.Map object data): written for the SkaiTopas plug-in.
// Object data lives in the drawing itself, so it is saved with it: the named-objects dictionary holds
// "MAP_OD_TABLES" with one Xrecord per table definition, and an entity's extension dictionary holds "MAP_OD"
// with one Xrecord per table listing that entity's records.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Gis.Map.Constants;
using Autodesk.Gis.Map.ObjectData;
using Autodesk.Gis.Map.Project;
using Autodesk.Gis.Map.Utilities;
using DataType = Autodesk.Gis.Map.Constants.DataType;

namespace Autodesk.Gis.Map.Constants
{
    public enum DataType { UnknownType = 0, Integer = 1, Real = 2, Character = 3, Point = 4 }
}

namespace Autodesk.Gis.Map
{
    public static partial class HostMapApplicationServices
    {
        public static MapApplication Application { get; } = new MapApplication();
    }

    public partial class MapApplication
    {
        internal MapApplication() { }
        public ProjectModel ActiveProject => GetProjectForDB(HostApplicationServices.WorkingDatabase
            ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoDatabase));
        public ProjectModel GetProjectForDB(Database database) => new ProjectModel(database);
    }
}

namespace Autodesk.Gis.Map.Project
{
    public partial class ProjectModel : IDisposable
    {
        readonly Database _db;
        internal ProjectModel(Database db) { _db = db ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoDatabase); }
        public Tables ODTables => new Tables(_db);
        public void Dispose() { }
    }
}

namespace Autodesk.Gis.Map.Utilities
{
    public partial class MapValue : IDisposable
    {
        internal DataType _type;
        internal string _str = "";
        internal int _int;
        internal double _real;
        internal Point3d _point;

        internal MapValue(DataType type) { _type = type; }

        public DataType Type => _type;
        public string StrValue => _type == DataType.Integer ? _int.ToString(CultureInfo.InvariantCulture)
            : _type == DataType.Real ? _real.ToString(CultureInfo.InvariantCulture) : _str;
        public int Int32Value => _type == DataType.Real ? (int)_real : _int;
        public double DoubleValue => _type == DataType.Integer ? _int : _real;

        public MapValue Assign(string value) { _type = DataType.Character; _str = value ?? ""; return this; }
        public MapValue Assign(int value) { _type = DataType.Integer; _int = value; return this; }
        public MapValue Assign(double value) { _type = DataType.Real; _real = value; return this; }
        public void Dispose() { }

        internal MapValue Copy() => (MapValue)MemberwiseClone();

        internal TypedValue ToTypedValue()
            => _type == DataType.Integer ? new TypedValue(90, _int)
            : _type == DataType.Real ? new TypedValue(40, _real)
            : _type == DataType.Point ? new TypedValue(10, _point)
            : new TypedValue(1, _str);

        internal static MapValue From(TypedValue tv)
        {
            switch (tv.TypeCode)
            {
                case 90: return new MapValue(DataType.Integer) { _int = Convert.ToInt32(tv.Value) };
                case 40: return new MapValue(DataType.Real) { _real = Convert.ToDouble(tv.Value) };
                case 10: return new MapValue(DataType.Point) { _point = (Point3d)tv.Value };
                default: return new MapValue(DataType.Character) { _str = tv.Value as string ?? "" };
            }
        }
    }
}

namespace Autodesk.Gis.Map.ObjectData
{
    public partial class MapDocument { }
    public partial class MapEntity { }

    public partial class FieldDefinition
    {
        internal string _name, _description;
        internal MapValue _default;
        internal FieldDefinition() { }
        public static FieldDefinition Create(string name, string description, DataType type)
            => new FieldDefinition { _name = name, _description = description ?? "", _default = new MapValue(type) };
        public string Name => _name;
        public string Description => _description;
        public DataType Type => _default._type;
        public MapValue DefaultValue => _default;
    }

    public partial class FieldDefinitions : IEnumerable<FieldDefinition>, IDisposable
    {
        internal readonly List<FieldDefinition> _items = new List<FieldDefinition>();
        FieldDefinitions() { }
        public static FieldDefinitions Create() => new FieldDefinitions();
        public int Count => _items.Count;
        public FieldDefinition this[int index] => _items[index];
        public FieldDefinition Add(FieldDefinition definition)
        {
            if (definition == null || _items.Any(f => string.Equals(f._name, definition._name, StringComparison.OrdinalIgnoreCase)))
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateKey);
            _items.Add(definition);
            return definition;
        }
        public IEnumerator<FieldDefinition> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    public partial class Record : IDisposable
    {
        internal string _table = "";
        internal List<MapValue> _values = new List<MapValue>();
        Record() { }
        public static Record Create() => new Record();
        public string TableName => _table;
        public int Count => _values.Count;
        public MapValue this[int index] => _values[index];
        public void Dispose() { }
    }

    public partial class Records : IEnumerable<Record>, IDisposable
    {
        readonly List<Record> _items;
        internal Records(List<Record> items) { _items = items; }
        public int Count => _items.Count;
        public IEnumerator<Record> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    // The object-data tables of one drawing.
    public partial class Tables : IDisposable
    {
        internal const string TablesKey = "MAP_OD_TABLES", RecordsKey = "MAP_OD";
        readonly Database _db;
        internal Tables(Database db) { _db = db; }

        internal DBDictionary Dictionary(bool create)
        {
            var nod = (DBDictionary)_db.NamedObjectsDictionaryId.Resolve();
            if (nod.Contains(TablesKey)) return (DBDictionary)nod.GetAt(TablesKey).Resolve();
            if (!create) return null;
            var dict = new DBDictionary();
            nod.SetAt(TablesKey, dict);
            return dict;
        }

        public StringCollection GetTableNames()
        {
            var names = new StringCollection();
            DBDictionary dict = Dictionary(false);
            if (dict != null) foreach (DBDictionaryEntry e in dict) names.Add(e.Key);
            return names;
        }

        public bool IsTableDefined(string name) => Dictionary(false)?.Contains(name) ?? false;

        public Table this[string name]
        {
            get
            {
                if (!IsTableDefined(name)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, "Object data table not defined: " + name);
                DBDictionary dict = Dictionary(false);
                return new Table(_db, dict.NameAt(dict.GetAt(name)));
            }
        }

        // Definition Xrecord: (1 description), then per field (2 name) (3 description) (default value).
        public void Add(string name, FieldDefinitions fieldDefinitions, string description, bool xdRecord)
        {
            // The xdRecord argument is ignored here, so the table is defined the same way
            // whichever value is passed, unlike Map 3D, which uses it to choose whether the
            // table's records are kept as extended data.
            if (string.IsNullOrEmpty(name) || IsTableDefined(name)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateRecordName);
            var data = new List<TypedValue> { new TypedValue(1, description ?? "") };
            foreach (FieldDefinition f in fieldDefinitions)
            {
                data.Add(new TypedValue(2, f._name));
                data.Add(new TypedValue(3, f._description));
                data.Add(f._default.ToTypedValue());
            }
            Dictionary(true).SetAt(name, new Xrecord { Data = new ResultBuffer(data.ToArray()) });
        }

        public void Dispose() { }
    }

    public partial class Table : IDisposable
    {
        readonly Database _db;
        readonly string _name;
        internal Table(Database db, string name) { _db = db; _name = name; }

        public string Name => _name;

        public FieldDefinitions FieldDefinitions
        {
            get
            {
                var defs = FieldDefinitions.Create();
                var xr = (Xrecord)new Tables(_db).Dictionary(false).GetAt(_name).Resolve();
                List<TypedValue> d = xr._data;
                for (int i = 1; i + 2 < d.Count; i += 3)
                    defs._items.Add(new FieldDefinition { _name = (string)d[i].Value, _description = (string)d[i + 1].Value, _default = MapValue.From(d[i + 2]) });
                return defs;
            }
        }

        // Fills the record with the table's fields at their default values.
        public void InitRecord(Record record)
        {
            record._table = _name;
            record._values = FieldDefinitions.Select(f => f._default.Copy()).ToList();
        }

        public void AddRecord(Record record, DBObject dbObject) => AddRecord(record, dbObject.ObjectId);

        public void AddRecord(Record record, ObjectId id)
        {
            DBObject obj = id.Resolve();
            if (obj == null || obj.Database != _db) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.WrongDatabase);
            if (record._values.Count != FieldDefinitions.Count) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            obj.CreateExtensionDictionary();
            var ext = (DBDictionary)obj.ExtensionDictionary.Resolve();
            var od = ext.Contains(Tables.RecordsKey) ? (DBDictionary)ext.GetAt(Tables.RecordsKey).Resolve() : null;
            if (od == null) ext.SetAt(Tables.RecordsKey, od = new DBDictionary());
            var xr = od.Contains(_name) ? (Xrecord)od.GetAt(_name).Resolve() : null;
            if (xr == null) od.SetAt(_name, xr = new Xrecord());
            var data = new List<TypedValue>(xr._data) { new TypedValue(70, (short)record._values.Count) };
            data.AddRange(record._values.Select(v => v.ToTypedValue()));
            xr.Data = new ResultBuffer(data.ToArray());
        }

        // The entity's records in this table (copies).
        public Records GetObjectTableRecords(uint options, ObjectId id, Autodesk.AutoCAD.DatabaseServices.OpenMode openMode, bool returnCopies)
        {
            // The options, openMode and returnCopies arguments are ignored in this stub. Every
            // record is rebuilt from the stored Xrecord, so changing one changes nothing that is
            // stored. Map 3D, unlike this stub, uses returnCopies to decide whether it hands back
            // copies.
            var list = new List<Record>();
            if (id.Resolve()?.ExtensionDictionary.Resolve() is DBDictionary ext && ext.Contains(Tables.RecordsKey)
                && ext.GetAt(Tables.RecordsKey).Resolve() is DBDictionary od && od.Contains(_name))
            {
                List<TypedValue> d = ((Xrecord)od.GetAt(_name).Resolve())._data;
                for (int i = 0; i < d.Count; i += 1 + Convert.ToInt32(d[i].Value))
                {
                    var r = Record.Create();
                    r._table = _name;
                    r._values = d.Skip(i + 1).Take(Convert.ToInt32(d[i].Value)).Select(MapValue.From).ToList();
                    list.Add(r);
                }
            }
            return new Records(list);
        }

        public void Dispose() { }
    }
}
