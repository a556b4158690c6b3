// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
// A drawing file (.dwg, .dwt) is this stand-in's own JSON of a Database: its header fields and every object by handle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion { AC1015 = 23, AC1018 = 25, AC1021 = 27, AC1024 = 29, AC1027 = 31, AC1032 = 33, Current = 33, Newest = 33, MC0To0 = 0 }
    public enum FileOpenMode { OpenForReadAndReadShare = 1, OpenForReadAndWriteNoShare = 2, OpenForReadAndAllShare = 3, OpenTryForReadShare = 4 }
    public enum MeasurementValue { English = 0, Metric = 1 }
    public enum UnitsValue { Undefined = 0, Inches = 1, Feet = 2, Millimeters = 4, Centimeters = 5, Meters = 6 }

    public sealed partial class Database : IDisposable
    {
        internal SortedDictionary<long, DBObject> _objects = new SortedDictionary<long, DBObject>();
        internal long _nextHandle = 1;
        internal ObjectId _blockTable, _layerTable, _linetypeTable, _textStyleTable, _regAppTable, _viewTable,
            _dimStyleTable, _ucsTable, _viewportTable, _nod;
        // Header variables
        internal ObjectId _clayer, _celtype, _textstyle, _cmlstyle, _dimstyle;
        internal Color _cecolor = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        internal double _celtscale = 1, _ltscale = 1, _elevation, _thickness, _plinewid, _textsize = 2.5, _cmlscale = 1,
            _pdsize, _angbase, _dimscale = 1, _hpscale = 1, _hpang, _filletrad, _chamfera, _chamferb;
        internal LineWeight _celweight = LineWeight.ByLayer;
        internal Transparency _cetransparency;
        internal int _luprec = 4, _auprec, _lunits = 2, _aunits, _cmljust, _pdmode, _orthomode;
        internal bool _tilemode = true, _plinegen, _angdir, _lineWeightDisplay, _pstylemode = true;
        internal MeasurementValue _measurement = MeasurementValue.Metric;
        internal UnitsValue _insunits = UnitsValue.Meters;
        internal Point3d _ucsorg, _insbase, _extmin, _extmax;
        internal Vector3d _ucsxdir = new Vector3d(1, 0, 0), _ucsydir = new Vector3d(0, 1, 0);
        internal string _hpname = "ANSI31";
        [NonSerialized] internal string _filename = "";
        [NonSerialized] TransactionManager _tm;
        [NonSerialized] internal bool _undoRecording = true;

        public Database() : this(true, false) { }
        /// <summary>
        /// noDocument is ignored here, whereas AutoCAD uses it to decide whether the new database
        /// is tied to the current document.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            if (buildDefaultDrawing) BuildDefaultDrawing();
        }

        public TransactionManager TransactionManager => _tm ??= new TransactionManager(this);

        internal DBObject Lookup(long handle) => _objects.TryGetValue(handle, out DBObject o) ? o : null;
        internal IEnumerable<DBObject> AllObjects => _objects.Values;

        internal ObjectId AddObject(DBObject obj)
        {
            if (obj._db != null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.AlreadyInDb);
            long h = _nextHandle++;
            obj._db = this;
            obj._handle = h;
            _objects[h] = obj;
            TransactionManager.Created(obj);
            return obj.ObjectId;
        }

        internal void RemoveObject(DBObject obj)
        {
            _objects.Remove(obj._handle);
            obj._db = null;
        }

        internal void Swap(DBObject a, DBObject b)
        {
            long ha = a._handle, hb = b._handle;
            a._handle = hb; b._handle = ha;
            _objects[hb] = a; _objects[ha] = b;
        }

        internal ObjectId FindRecord(ObjectId tableId, string name)
            => tableId.Resolve() is SymbolTable t && t.Has(name) ? t[name] : ObjectId.Null;

        T Create<T>(ObjectId owner) where T : DBObject, new()
        {
            var o = new T();
            AddObject(o);
            o._owner = owner;
            return o;
        }

        void BuildDefaultDrawing()
        {
            var bt = Create<BlockTable>(ObjectId.Null); _blockTable = bt.ObjectId;
            var lt = Create<LayerTable>(ObjectId.Null); _layerTable = lt.ObjectId;
            var ltt = Create<LinetypeTable>(ObjectId.Null); _linetypeTable = ltt.ObjectId;
            var tst = Create<TextStyleTable>(ObjectId.Null); _textStyleTable = tst.ObjectId;
            var rat = Create<RegAppTable>(ObjectId.Null); _regAppTable = rat.ObjectId;
            _viewTable = Create<ViewTable>(ObjectId.Null).ObjectId;
            var dst = Create<DimStyleTable>(ObjectId.Null); _dimStyleTable = dst.ObjectId;
            _ucsTable = Create<UcsTable>(ObjectId.Null).ObjectId;
            var vpt = Create<ViewportTable>(ObjectId.Null); _viewportTable = vpt.ObjectId;
            var nod = Create<DBDictionary>(ObjectId.Null); _nod = nod.ObjectId;

            bt.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            bt.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            _clayer = lt.Add(new LayerTableRecord { Name = "0" });
            ltt.Add(new LinetypeTableRecord { Name = "ByBlock" });
            _celtype = ltt.Add(new LinetypeTableRecord { Name = "ByLayer" });
            ltt.Add(new LinetypeTableRecord { Name = "Continuous", AsciiDescription = "Solid line" });
            _textstyle = tst.Add(new TextStyleTableRecord { Name = "Standard", FileName = "arial.ttf" });
            rat.Add(new RegAppTableRecord { Name = "ACAD" });
            _dimstyle = dst.Add(new DimStyleTableRecord { Name = "Standard" });
            vpt.Add(new ViewportTableRecord { Name = "*Active" });
            foreach (string name in new[] { "ACAD_GROUP", "ACAD_LAYOUT", "ACAD_MLINESTYLE", "ACAD_TABLESTYLE", "ACAD_PLOTSETTINGS", "ACAD_IMAGE_DICT" })
                nod.SetAt(name, new DBDictionary());
            OnDefaultDrawing();
        }

        // Filled in by the parts that add default layouts, styles and the like.
        partial void OnDefaultDrawing();

        DBDictionary Nod => (DBDictionary)_nod.Resolve();
        ObjectId NodEntry(string key) => Nod != null && Nod.Contains(key) ? Nod.GetAt(key) : ObjectId.Null;

        public ObjectId BlockTableId => _blockTable;
        public ObjectId LayerTableId => _layerTable;
        public ObjectId LinetypeTableId => _linetypeTable;
        public ObjectId TextStyleTableId => _textStyleTable;
        public ObjectId RegAppTableId => _regAppTable;
        public ObjectId ViewTableId => _viewTable;
        public ObjectId DimStyleTableId => _dimStyleTable;
        public ObjectId UcsTableId => _ucsTable;
        public ObjectId ViewportTableId => _viewportTable;
        public ObjectId NamedObjectsDictionaryId => _nod;
        public ObjectId GroupDictionaryId => NodEntry("ACAD_GROUP");
        public ObjectId LayoutDictionaryId => NodEntry("ACAD_LAYOUT");
        public ObjectId MLStyleDictionaryId => NodEntry("ACAD_MLINESTYLE");
        public ObjectId TableStyleDictionaryId => NodEntry("ACAD_TABLESTYLE");
        public ObjectId PlotSettingsDictionaryId => NodEntry("ACAD_PLOTSETTINGS");
        public ObjectId ModelSpaceId => FindRecord(_blockTable, BlockTableRecord.ModelSpace);
        public ObjectId PaperSpaceId => FindRecord(_blockTable, BlockTableRecord.PaperSpace);
        /// <summary>
        /// This follows TileMode alone, so with TileMode off it gives paper space, even where
        /// AutoCAD, working inside a floating viewport of a layout, reports model space.
        /// </summary>
        public ObjectId CurrentSpaceId => _tilemode ? ModelSpaceId : PaperSpaceId;
        public ObjectId PaperSpaceVportId => ObjectId.Null;

        public ObjectId Clayer { get => _clayer; set => _clayer = value; }
        public Color Cecolor { get => _cecolor; set => _cecolor = value; }
        public ObjectId Celtype { get => _celtype; set => _celtype = value; }
        public double Celtscale { get => _celtscale; set => _celtscale = value; }
        public LineWeight Celweight { get => _celweight; set => _celweight = value; }
        public Transparency Cetransparency { get => _cetransparency; set => _cetransparency = value; }
        public double Ltscale { get => _ltscale; set => _ltscale = value; }
        public int Luprec { get => _luprec; set => _luprec = value; }
        public int Auprec { get => _auprec; set => _auprec = value; }
        public int Lunits { get => _lunits; set => _lunits = value; }
        public int Aunits { get => _aunits; set => _aunits = value; }
        public double Elevation { get => _elevation; set => _elevation = value; }
        public double Thickness { get => _thickness; set => _thickness = value; }
        public double Plinewid { get => _plinewid; set => _plinewid = value; }
        public bool Plinegen { get => _plinegen; set => _plinegen = value; }
        public ObjectId Textstyle { get => _textstyle; set => _textstyle = value; }
        public double Textsize { get => _textsize; set => _textsize = value; }
        public ObjectId CmlstyleID { get => _cmlstyle; set => _cmlstyle = value; }
        public double Cmlscale { get => _cmlscale; set => _cmlscale = value; }
        public int Cmljust { get => _cmljust; set => _cmljust = value; }
        public ObjectId Dimstyle { get => _dimstyle; set => _dimstyle = value; }
        public double Dimscale { get => _dimscale; set => _dimscale = value; }
        public bool TileMode { get => _tilemode; set => _tilemode = value; }
        public int Pdmode { get => _pdmode; set => _pdmode = value; }
        public double Pdsize { get => _pdsize; set => _pdsize = value; }
        public double Angbase { get => _angbase; set => _angbase = value; }
        public bool Angdir { get => _angdir; set => _angdir = value; }
        public bool Orthomode { get => _orthomode != 0; set => _orthomode = value ? 1 : 0; }
        public bool LineWeightDisplay { get => _lineWeightDisplay; set => _lineWeightDisplay = value; }
        public bool PlotStyleMode => _pstylemode;
        public MeasurementValue Measurement { get => _measurement; set => _measurement = value; }
        public UnitsValue Insunits { get => _insunits; set => _insunits = value; }
        public Point3d Insbase { get => _insbase; set => _insbase = value; }
        public Point3d Ucsorg => _ucsorg;
        public Vector3d Ucsxdir => _ucsxdir;
        public Vector3d Ucsydir => _ucsydir;
        public Point3d Extmin { get => _extmin; set => _extmin = value; }
        public Point3d Extmax { get => _extmax; set => _extmax = value; }
        public string HatchPatternName => _hpname;
        public string Filename => _filename;
        public string OriginalFileName => _filename;
        public bool UndoRecording => _undoRecording;
        public void DisableUndoRecording(bool disable) { _undoRecording = !disable; }

        /// <summary>
        /// createIfNotFound and xRefId are ignored here: an unknown handle always throws, whereas
        /// AutoCAD, with createIfNotFound set, hands back a new id for the handle instead of
        /// failing.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int xRefId)
        {
            if (_objects.ContainsKey(objHandle.Value)) return new ObjectId(this, objHandle.Value);
            throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "eUnknownHandle");
        }

        public bool TryGetObjectId(Handle handle, out ObjectId id)
        {
            id = _objects.ContainsKey(handle.Value) ? new ObjectId(this, handle.Value) : ObjectId.Null;
            return !id.IsNull;
        }

        public void ReadDwgFile(string fileName, FileShare shareOption, bool allowCPConversion, string password)
        {
            if (!File.Exists(fileName)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.FileNotFound, "eFileNotFound: " + fileName);
            // shareOption, allowCPConversion and password have no effect here. DwgFormat.Read
            // replaces every object already in the database, including a default drawing built by
            // the constructor, so this works whether or not buildDefaultDrawing was set. AutoCAD
            // expects a database made without a default drawing before a read.
            DwgFormat.Read(this, File.ReadAllText(fileName));
            _filename = Path.GetFullPath(fileName);
        }
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password)
            => ReadDwgFile(fileName, FileShare.Read, allowCPConversion, password);
        /// <summary>
        /// This is empty here because ReadDwgFile has already read the whole file into memory. In
        /// AutoCAD, this call finishes loading the drawing and releases the file.
        /// </summary>
        public void CloseInput(bool closeFile) { }

        public void SaveAs(string fileName, DwgVersion version) => SaveAs(fileName, true, version, null);
        /// <summary>
        /// version, bBakAndRename and security are ignored here: the same JSON is written for every
        /// DwgVersion and no backup of an existing file is made. AutoCAD writes the chosen format
        /// and, with bBakAndRename set, keeps the old file as a .bak.
        /// </summary>
        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, object security)
        {
            File.WriteAllText(fileName, DwgFormat.Write(this));
            _filename = Path.GetFullPath(fileName);
        }
        public void Save() => SaveAs(_filename, DwgVersion.Current);

        /// <summary>
        /// This does nothing here, so the database and its objects stay usable after disposal. In
        /// AutoCAD, Dispose frees the underlying drawing.
        /// </summary>
        public void Dispose() { }
    }

    public static partial class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; }
    }
}
