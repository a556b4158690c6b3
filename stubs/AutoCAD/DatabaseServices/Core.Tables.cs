// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        internal List<ObjectId> _records = new List<ObjectId>();

        IEnumerable<SymbolTableRecord> Live => _records.Select(id => id.Resolve()).OfType<SymbolTableRecord>().Where(r => !r._erased);

        public bool Has(string key) => Live.Any(r => string.Equals(r._name, key, StringComparison.OrdinalIgnoreCase));
        public bool Has(ObjectId id) => _records.Contains(id) && !id.IsErased;

        public ObjectId this[string key]
        {
            get
            {
                SymbolTableRecord r = Live.FirstOrDefault(x => string.Equals(x._name, key, StringComparison.OrdinalIgnoreCase));
                return r?.ObjectId ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound);
            }
        }

        public ObjectId Add(SymbolTableRecord value)
        {
            if (_db == null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotInDatabase);
            if (!string.IsNullOrEmpty(value._name) && Has(value._name)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateRecordName);
            Touch();
            if (value._db == null) _db.AddObject(value);
            value._owner = ObjectId;
            if (string.IsNullOrEmpty(value._name) || value._name == "*U") value._name = "*U" + value._handle;
            _records.Add(value.ObjectId);
            return value.ObjectId;
        }

        /// <summary>
        /// Returns this same table, so enumeration still skips erased records, whereas AutoCAD's
        /// IncludingErased view also lists them.
        /// </summary>
        public SymbolTable IncludingErased => this;
        public IEnumerator<ObjectId> GetEnumerator() => Live.Select(r => r.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal override void ForgetChild(ObjectId id) => _records.Remove(id);
    }

    public abstract partial class SymbolTableRecord : DBObject
    {
        internal string _name = "";
        public string Name
        {
            get => _name;
            set
            {
                // Only duplicate names are refused here, whereas AutoCAD also rejects names with
                // characters that symbol names may not hold.
                if (_owner.Resolve() is SymbolTable t && !string.Equals(value, _name, StringComparison.OrdinalIgnoreCase) && t.Has(value))
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateRecordName);
                Touch(); _name = value;
            }
        }
        public bool IsDependent => _name.Contains("|");
        /// <summary>
        /// Fixed true here, whereas in AutoCAD it is false for xref-dependent records whose
        /// reference is not resolved.
        /// </summary>
        public bool IsResolved => true;
    }

    public sealed partial class BlockTable : SymbolTable { }
    public sealed partial class LayerTable : SymbolTable { }
    public sealed partial class LinetypeTable : SymbolTable { }
    public sealed partial class TextStyleTable : SymbolTable { }
    public sealed partial class RegAppTable : SymbolTable { }
    public sealed partial class ViewTable : SymbolTable { }
    public sealed partial class DimStyleTable : SymbolTable { }
    public sealed partial class UcsTable : SymbolTable { }
    public sealed partial class ViewportTable : SymbolTable { }


    public sealed partial class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";

        internal List<ObjectId> _entities = new List<ObjectId>();
        internal Point3d _origin;
        internal string _comments = "";
        internal bool _explodable = true;
        internal ObjectId _layout;
        internal UnitsValue _units;
        internal BlockScaling _scaling = BlockScaling.Any;
        internal string _pathName = "";

        public Point3d Origin { get => _origin; set { Touch(); _origin = value; } }
        public string Comments { get => _comments; set { Touch(); _comments = value; } }
        public bool Explodable { get => _explodable; set { Touch(); _explodable = value; } }
        public UnitsValue Units { get => _units; set { Touch(); _units = value; } }
        public BlockScaling BlockScaling { get => _scaling; set { Touch(); _scaling = value; } }
        public ObjectId LayoutId { get => _layout; set { Touch(); _layout = value; } }
        public bool IsLayout => _name.StartsWith("*Model_Space", StringComparison.OrdinalIgnoreCase) || _name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase);
        public bool IsAnonymous => _name.StartsWith("*") && !IsLayout;
        /// <summary>
        /// These three are fixed false, so xref blocks are never recognised, unlike AutoCAD, where
        /// they reflect the block's external reference state.
        /// </summary>
        public bool IsFromExternalReference => false;
        public bool IsFromOverlayReference => false;
        public bool IsDependent => false;
        public string PathName { get => _pathName; set { Touch(); _pathName = value; } }

        internal IEnumerable<Entity> Entities => _entities.Select(id => id.Resolve()).OfType<Entity>().Where(e => !e._erased);

        public ObjectId AppendEntity(Entity entity)
        {
            if (_db == null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotInDatabase);
            if (entity._db != null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.AlreadyInDb);
            Touch();
            _db.AddObject(entity);
            entity._owner = ObjectId;
            _entities.Add(entity.ObjectId);
            return entity.ObjectId;
        }

        /// <summary>
        /// As with SymbolTable.IncludingErased, enumeration still leaves out erased entities,
        /// unlike AutoCAD.
        /// </summary>
        public BlockTableRecord IncludingErased => this;
        public IEnumerator<ObjectId> GetEnumerator() => Entities.Select(e => e.ObjectId).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal override void ForgetChild(ObjectId id) => _entities.Remove(id);

    }

    public enum BlockScaling { Any = 0, Uniform = 1 }

    public sealed partial class LayerTableRecord : SymbolTableRecord
    {
        internal Color _color = Color.FromColorIndex(ColorMethod.ByAci, 7);
        internal ObjectId _linetype;
        internal LineWeight _lineWeight = LineWeight.ByLineWeightDefault;
        internal Transparency _transparency;
        internal bool _frozen, _off, _locked, _hidden;
        internal bool _plottable = true;
        internal string _description = "";
        internal string _plotStyleName = "Normal";

        public Color Color { get => _color; set { Touch(); _color = value; } }
        public ObjectId LinetypeObjectId
        {
            get => _linetype.IsNull && _db != null ? _db.FindRecord(_db.LinetypeTableId, "Continuous") : _linetype;
            set { Touch(); _linetype = value; }
        }
        public LineWeight LineWeight { get => _lineWeight; set { Touch(); _lineWeight = value; } }
        public Transparency Transparency { get => _transparency; set { Touch(); _transparency = value; } }
        public bool IsFrozen { get => _frozen; set { Touch(); _frozen = value; } }
        public bool IsOff { get => _off; set { Touch(); _off = value; } }
        public bool IsLocked { get => _locked; set { Touch(); _locked = value; } }
        public bool IsHidden { get => _hidden; set { Touch(); _hidden = value; } }
        public bool IsPlottable { get => _plottable; set { Touch(); _plottable = value; } }
        public string Description { get => _description; set { Touch(); _description = value; } }
        public string PlotStyleName { get => _plotStyleName; set { Touch(); _plotStyleName = value; } }
        /// <summary>
        /// Worked out on every read from the entities whose layer name matches, so
        /// GenerateUsageData does nothing here, whereas AutoCAD fills in IsUsed only through
        /// LayerTable.GenerateUsageData.
        /// </summary>
        public bool IsUsed => _db != null && _db.AllObjects.OfType<Entity>().Any(e => !e._erased && string.Equals(e._layer, _name, StringComparison.OrdinalIgnoreCase));
        public void GenerateUsageData() { }
    }

    public sealed partial class LinetypeTableRecord : SymbolTableRecord
    {
        internal string _asciiDescription = "";
        internal string _comments = "";
        internal double _patternLength;
        internal List<double> _dashes = new List<double>();
        internal bool _scaledToFit;

        public string AsciiDescription { get => _asciiDescription; set { Touch(); _asciiDescription = value; } }
        public string Comments { get => _comments; set { Touch(); _comments = value; } }
        public double PatternLength { get => _patternLength; set { Touch(); _patternLength = value; } }
        public int NumDashes { get => _dashes.Count; set { Touch(); while (_dashes.Count < value) _dashes.Add(0); while (_dashes.Count > value) _dashes.RemoveAt(_dashes.Count - 1); } }
        public double DashLengthAt(int index) => _dashes[index];
        public void SetDashLengthAt(int index, double value) { Touch(); _dashes[index] = value; }
        public bool IsScaledToFit { get => _scaledToFit; set { Touch(); _scaledToFit = value; } }
    }

    public sealed partial class TextStyleTableRecord : SymbolTableRecord
    {
        internal string _fileName = "";
        internal string _bigFontFileName = "";
        internal double _textSize, _xScale = 1, _obliquingAngle, _priorSize = 2.5;
        internal bool _isShapeFile, _isVertical;
        internal string _typeface = "";

        public string FileName { get => _fileName; set { Touch(); _fileName = value; } }
        public string BigFontFileName { get => _bigFontFileName; set { Touch(); _bigFontFileName = value; } }
        public double TextSize { get => _textSize; set { Touch(); _textSize = value; } }
        public double XScale { get => _xScale; set { Touch(); _xScale = value; } }
        public double ObliquingAngle { get => _obliquingAngle; set { Touch(); _obliquingAngle = value; } }
        public double PriorSize { get => _priorSize; set { Touch(); _priorSize = value; } }
        public bool IsShapeFile { get => _isShapeFile; set { Touch(); _isShapeFile = value; } }
        public bool IsVertical { get => _isVertical; set { Touch(); _isVertical = value; } }
        public Autodesk.AutoCAD.GraphicsInterface.FontDescriptor Font
        {
            // Bold, italic, character set and pitch always come back as false or zero, and the
            // setter keeps only the typeface, whereas AutoCAD stores the whole descriptor.
            get => new Autodesk.AutoCAD.GraphicsInterface.FontDescriptor(_typeface, false, false, 0, 0);
            set { Touch(); _typeface = value.TypeFace; }
        }
    }

    public sealed partial class RegAppTableRecord : SymbolTableRecord { }
    public sealed partial class DimStyleTableRecord : SymbolTableRecord { }
    public sealed partial class UcsTableRecord : SymbolTableRecord { }

    public sealed partial class ViewportTableRecord : SymbolTableRecord
    {
        internal Point2d _center;
        internal double _height = 100, _width = 100;
        public Point2d CenterPoint { get => _center; set { Touch(); _center = value; } }
        public double Height { get => _height; set { Touch(); _height = value; } }
        public double Width { get => _width; set { Touch(); _width = value; } }
    }

    public sealed partial class ViewTableRecord : SymbolTableRecord
    {
        internal Point2d _center;
        internal double _height = 100, _width = 100;
        internal Point3d _target;
        internal Vector3d _direction = new Vector3d(0, 0, 1);
        internal double _twist;
        public double ViewTwist { get => _twist; set { Touch(); _twist = value; } }
        public Point2d CenterPoint { get => _center; set { Touch(); _center = value; } }
        public double Height { get => _height; set { Touch(); _height = value; } }
        public double Width { get => _width; set { Touch(); _width = value; } }
        public Point3d Target { get => _target; set { Touch(); _target = value; } }
        public Vector3d ViewDirection { get => _direction; set { Touch(); _direction = value; } }
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public partial struct FontDescriptor
    {
        string _typeFace; bool _bold, _italic; int _charset, _pitch;
        public FontDescriptor(string typeFace, bool bold, bool italic, int characterSet, int pitchAndFamily)
        { _typeFace = typeFace; _bold = bold; _italic = italic; _charset = characterSet; _pitch = pitchAndFamily; }
        public string TypeFace => _typeFace;
        public bool Bold => _bold;
        public bool Italic => _italic;
        public int CharacterSet => _charset;
        public int PitchAndFamily => _pitch;
    }
}
