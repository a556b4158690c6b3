// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class DBObject : RXObject
    {
        [NonSerialized] internal Database _db;
        [NonSerialized] internal long _handle;
        [NonSerialized] internal bool _write = true, _read = true;
        internal ObjectId _owner;
        internal bool _erased;
        internal ObjectId _extDict;
        internal List<TypedValue> _xdata;

        public ObjectId ObjectId => _db == null ? ObjectId.Null : new ObjectId(_db, _handle);
        public ObjectId Id => ObjectId;
        public Handle Handle => new Handle(_handle);
        public Database Database => _db;
        public ObjectId OwnerId { get => _owner; set { Touch(); _owner = value; } }
        public bool IsErased => _erased;
        public bool IsWriteEnabled => _write;
        public bool IsReadEnabled => _read;
        /// <summary>
        /// IsNotifyEnabled, IsModified, IsUndoing and IsAProxy are fixed values here. AutoCAD
        /// reports the object's real notify state, whether it was changed since it was opened,
        /// whether an undo is running, and whether it is a proxy.
        /// </summary>
        public bool IsNotifyEnabled => false;
        public bool IsNewObject => _db == null || _db.TransactionManager.IsCreatedInOpenTransaction(_handle);
        public bool IsPersistent => _db != null;
        public bool IsModified => true;
        public bool IsUndoing => false;
        public bool IsAProxy => false;
        public ObjectId ExtensionDictionary => _extDict;

        // Records the object's state in the open transactions before a change (for Abort).
        protected internal void Touch() => _db?.TransactionManager.Snapshot(this);

        // Within a transaction an object already open for write stays so: upgrading it again is harmless.
        public void UpgradeOpen()
        {
            if (_write && (_db == null || _db.TransactionManager._open.Count == 0)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.WasOpenedForWrite);
            _write = true;
            Touch();
        }
        public void DowngradeOpen() { _write = false; }
        /// <summary>
        /// Both notify calls do nothing in this stub, whereas AutoCAD switches the object between
        /// notify and write access.
        /// </summary>
        public void UpgradeFromNotify() { }
        public void DowngradeToNotify(bool wasWritten) { }

        public void Erase() => Erase(true);
        public virtual void Erase(bool erasing)
        {
            if (_db == null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotInDatabase);
            if (_erased == erasing) throw new Autodesk.AutoCAD.Runtime.Exception(erasing ? ErrorStatus.WasErased : ErrorStatus.InvalidInput);
            Touch();
            _erased = erasing;
        }

        public void CreateExtensionDictionary()
        {
            if (!_extDict.IsNull) return;
            if (_db == null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotInDatabase);
            Touch();
            var dict = new DBDictionary();
            _db.AddObject(dict);
            dict._owner = ObjectId;
            _extDict = dict.ObjectId;
        }

        public void ReleaseExtensionDictionary()
        {
            // The id is cleared even when the dictionary still holds entries, and the dictionary
            // stays in the database. AutoCAD releases only an empty extension dictionary, and
            // erases it when it does.
            if (_extDict.IsNull) return;
            Touch();
            _extDict = ObjectId.Null;
        }

        public ResultBuffer XData
        {
            get => _xdata == null || _xdata.Count == 0 ? null : new ResultBuffer(_xdata.ToArray());
            set
            {
                Touch();
                if (value == null) return;
                // Application names are not checked against the RegApp table here, whereas AutoCAD
                // rejects XData for an application that is not registered.
                var groups = XDataGroups(value.AsArray());
                if (_xdata == null) _xdata = new List<TypedValue>();
                var current = XDataGroups(_xdata.ToArray());
                foreach (var g in groups)
                {
                    string app = (string)g[0].Value;
                    int i = current.FindIndex(c => string.Equals((string)c[0].Value, app, StringComparison.OrdinalIgnoreCase));
                    if (g.Count == 1) { if (i >= 0) current.RemoveAt(i); }
                    else if (i >= 0) current[i] = g;
                    else current.Add(g);
                }
                _xdata = current.SelectMany(c => c).ToList();
            }
        }

        static List<List<TypedValue>> XDataGroups(TypedValue[] values)
        {
            var groups = new List<List<TypedValue>>();
            foreach (var tv in values)
            {
                if (tv.TypeCode == (short)DxfCode.ExtendedDataRegAppName) groups.Add(new List<TypedValue> { tv });
                else if (groups.Count > 0) groups[groups.Count - 1].Add(tv);
            }
            return groups;
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            if (_xdata == null) return null;
            var g = XDataGroups(_xdata.ToArray()).FirstOrDefault(c => string.Equals((string)c[0].Value, applicationName, StringComparison.OrdinalIgnoreCase));
            return g == null ? null : new ResultBuffer(g.ToArray());
        }

        // A copy that is not in a database.
        public virtual object Clone()
        {
            DBObject copy = DwgFormat.Copy(this);
            copy._db = null;
            copy._handle = 0;
            copy._owner = ObjectId.Null;
            copy._extDict = ObjectId.Null;
            copy._erased = false;
            copy._write = true;
            return copy;
        }

        /// <summary>
        /// Close and Cancel do nothing in this stub. In AutoCAD, Close ends an Open/Close access
        /// and keeps the changes, and Cancel discards them.
        /// </summary>
        public virtual void Close() { }
        public virtual void Cancel() { }
        public override void Dispose() { }
        /// <summary>
        /// swapXdata and swapExtDict are ignored here, while AutoCAD honours them.
        /// </summary>
        public void SwapIdWith(ObjectId otherId, bool swapXdata, bool swapExtDict)
        {
            DBObject other = otherId.Resolve();
            Touch(); other.Touch();
            _db.Swap(this, other);
        }
    }

    public enum LineWeight
    {
        ByLineWeightDefault = -3, ByBlock = -2, ByLayer = -1, LineWeight000 = 0, LineWeight005 = 5, LineWeight009 = 9,
        LineWeight013 = 13, LineWeight015 = 15, LineWeight018 = 18, LineWeight020 = 20, LineWeight025 = 25,
        LineWeight030 = 30, LineWeight035 = 35, LineWeight040 = 40, LineWeight050 = 50, LineWeight053 = 53,
        LineWeight060 = 60, LineWeight070 = 70, LineWeight080 = 80, LineWeight090 = 90, LineWeight100 = 100,
        LineWeight106 = 106, LineWeight120 = 120, LineWeight140 = 140, LineWeight158 = 158, LineWeight200 = 200,
        LineWeight211 = 211
    }

    public enum Intersect { OnBothOperands = 0, ExtendThis = 1, ExtendArgument = 2, ExtendBoth = 3 }

    public abstract partial class Entity : DBObject
    {
        internal string _layer = "0";
        internal Color _color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        internal string _linetype = "ByLayer";
        internal double _linetypeScale = 1.0;
        internal LineWeight _lineWeight = LineWeight.ByLayer;
        internal Transparency _transparency;
        internal bool _visible = true;
        internal string _plotStyleName = "ByLayer";
        internal string _material = "ByLayer";
        [NonSerialized] internal bool _highlighted;

        Database Db => _db ?? HostApplicationServices.WorkingDatabase;

        public string Layer { get => _layer; set { Touch(); _layer = value; } }
        public ObjectId LayerId
        {
            get => Db?.FindRecord(Db.LayerTableId, _layer) ?? ObjectId.Null;
            set { Touch(); _layer = ((SymbolTableRecord)value.Resolve()).Name; }
        }
        public Color Color { get => _color; set { Touch(); _color = value; } }
        public int ColorIndex { get => _color.ColorIndex; set { Touch(); _color = Color.FromColorIndex(ColorMethod.ByAci, (short)value); } }
        /// <summary>
        /// Only the colour index is kept, so a true colour becomes its nearest index. AutoCAD's
        /// EntityColor also carries the colour method and the RGB values.
        /// </summary>
        public Autodesk.AutoCAD.Colors.EntityColor EntityColor => new Autodesk.AutoCAD.Colors.EntityColor(_color.ColorIndex);
        public string Linetype { get => _linetype; set { Touch(); _linetype = value; } }
        public ObjectId LinetypeId
        {
            get => Db?.FindRecord(Db.LinetypeTableId, _linetype) ?? ObjectId.Null;
            set { Touch(); _linetype = ((SymbolTableRecord)value.Resolve()).Name; }
        }
        public double LinetypeScale { get => _linetypeScale; set { Touch(); _linetypeScale = value; } }
        public LineWeight LineWeight { get => _lineWeight; set { Touch(); _lineWeight = value; } }
        public Transparency Transparency { get => _transparency; set { Touch(); _transparency = value; } }
        public bool Visible { get => _visible; set { Touch(); _visible = value; } }
        public string PlotStyleName { get => _plotStyleName; set { Touch(); _plotStyleName = value; } }
        public string Material { get => _material; set { Touch(); _material = value; } }
        public ObjectId BlockId => _owner;
        public string BlockName => _owner.Resolve() is SymbolTableRecord r ? r.Name : "";
        public virtual bool IsPlanar => true;
        public bool CloneMeForDragging => true;

        public void SetDatabaseDefaults() => SetDatabaseDefaults(HostApplicationServices.WorkingDatabase);
        public void SetDatabaseDefaults(Database db)
        {
            if (db == null) return;
            Touch();
            _layer = db.Clayer.Resolve() is SymbolTableRecord l ? l.Name : "0";
            _color = db.Cecolor;
            _linetype = db.Celtype.Resolve() is SymbolTableRecord lt ? lt.Name : "ByLayer";
            _linetypeScale = db.Celtscale;
            _lineWeight = db.Celweight;
            _transparency = db.Cetransparency;
        }

        public void SetPropertiesFrom(Entity entity)
        {
            Touch();
            _layer = entity._layer; _color = entity._color; _linetype = entity._linetype; _linetypeScale = entity._linetypeScale;
            _lineWeight = entity._lineWeight; _transparency = entity._transparency; _visible = entity._visible;
            _plotStyleName = entity._plotStyleName;
        }

        /// <summary>
        /// Highlighting only sets a flag in this stub, whereas AutoCAD redraws the entity
        /// highlighted. Draw and RecordGraphicsModified below do nothing here.
        /// </summary>
        public void Highlight() { _highlighted = true; }
        public void Unhighlight() { _highlighted = false; }
        public void RecordGraphicsModified(bool setModified) { }
        public void Draw() { }

        public virtual Extents3d GeometricExtents => throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NullExtents);
        public Extents3d? Bounds { get { try { return GeometricExtents; } catch (Autodesk.AutoCAD.Runtime.Exception) { return null; } } }

        public virtual void TransformBy(Matrix3d transform) => throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);

        public virtual Entity GetTransformedCopy(Matrix3d transform)
        {
            var copy = (Entity)Clone();
            copy.TransformBy(transform);
            return copy;
        }

        public virtual void Explode(DBObjectCollection entitySet) => throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);

        /// <summary>
        /// The graphic system markers are ignored in all four overloads.
        /// </summary>
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
            => EntityIntersections.Compute(this, entityPointer, intersectType, null, points);
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Plane projectionPlane, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
            => EntityIntersections.Compute(this, entityPointer, intersectType, projectionPlane, points);
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, long thisGraphicSystemMarker, long otherGraphicSystemMarker)
            => EntityIntersections.Compute(this, entityPointer, intersectType, null, points);
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Plane projectionPlane, Point3dCollection points, long thisGraphicSystemMarker, long otherGraphicSystemMarker)
            => EntityIntersections.Compute(this, entityPointer, intersectType, projectionPlane, points);
    }

    // The intersection math lives with the curves (EntityIntersections.Compute is filled in there).
    internal static partial class EntityIntersections
    {
        static partial void ComputeCore(Entity a, Entity b, Intersect type, Plane plane, Point3dCollection points);
        internal static void Compute(Entity a, Entity b, Intersect type, Plane plane, Point3dCollection points) => ComputeCore(a, b, type, plane, points);
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public partial struct EntityColor
    {
        short _index;
        public EntityColor(short colorIndex) { _index = colorIndex; }
        public short ColorIndex => _index;
    }
}
