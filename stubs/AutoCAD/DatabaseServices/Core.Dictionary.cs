// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial struct DBDictionaryEntry
    {
        string _key; ObjectId _value;
        public DBDictionaryEntry(string key, ObjectId value) { _key = key; _value = value; }
        public string Key => _key;
        public ObjectId Value => _value;
        public ObjectId m_value => _value;
    }

    public partial class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        internal List<DBDictionaryEntry> _entries = new List<DBDictionaryEntry>();
        internal DuplicateRecordCloning _mergeStyle = DuplicateRecordCloning.Ignore;
        internal bool _treatElementsAsHard;

        public DBDictionary() { }

        int Find(string key) => _entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));

        public int Count => _entries.Count(e => !e.Value.IsErased);
        public bool Contains(string entryName) { int i = Find(entryName); return i >= 0 && !_entries[i].Value.IsErased; }
        public bool Contains(ObjectId objId) => _entries.Any(e => e.Value == objId && !objId.IsErased);

        public ObjectId GetAt(string entryName)
        {
            int i = Find(entryName);
            if (i < 0 || _entries[i].Value.IsErased) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound);
            return _entries[i].Value;
        }

        public string NameAt(ObjectId id) => _entries.FirstOrDefault(e => e.Value == id).Key;

        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            if (_db == null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotInDatabase);
            Touch();
            if (newValue._db == null) _db.AddObject(newValue);
            newValue._owner = ObjectId;
            int i = Find(searchKey);
            if (i >= 0) _entries[i] = new DBDictionaryEntry(searchKey, newValue.ObjectId);
            else _entries.Add(new DBDictionaryEntry(searchKey, newValue.ObjectId));
            return newValue.ObjectId;
        }

        public ObjectId Remove(string key)
        {
            int i = Find(key);
            if (i < 0) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound);
            Touch();
            ObjectId id = _entries[i].Value;
            _entries.RemoveAt(i);
            return id;
        }

        public void Remove(ObjectId objId)
        {
            int i = _entries.FindIndex(e => e.Value == objId);
            if (i < 0) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound);
            Touch();
            _entries.RemoveAt(i);
        }

        public bool SetName(string oldName, string newName)
        {
            int i = Find(oldName);
            if (i < 0 || Find(newName) >= 0) return false;
            Touch();
            _entries[i] = new DBDictionaryEntry(newName, _entries[i].Value);
            return true;
        }

        public DuplicateRecordCloning MergeStyle { get => _mergeStyle; set { Touch(); _mergeStyle = value; } }
        public bool TreatElementsAsHard { get => _treatElementsAsHard; set { Touch(); _treatElementsAsHard = value; } }

        /// <summary>
        /// This returns the same dictionary, whose enumeration still skips erased entries. Erased
        /// entries therefore stay hidden here, unlike in AutoCAD, where this view lists them too.
        /// </summary>
        public DBDictionary IncludingErased => this;
        public IEnumerator<DBDictionaryEntry> GetEnumerator() => _entries.Where(e => !e.Value.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal override void ForgetChild(ObjectId id) => _entries.RemoveAll(e => e.Value == id);
    }

    public enum DuplicateRecordCloning { NotApplicable = 0, Ignore = 1, Replace = 2, XrefMangleName = 3, MangleName = 4, UnmangleName = 5, MustBeDifferent = 6 }

    public partial class Xrecord : DBObject
    {
        internal List<TypedValue> _data = new List<TypedValue>();
        internal bool _xlateReferences;
        public Xrecord() { }
        public ResultBuffer Data
        {
            get => _data.Count == 0 ? null : new ResultBuffer(_data.ToArray());
            set { Touch(); _data = value == null ? new List<TypedValue>() : value.AsArray().ToList(); }
        }
        public bool XlateReferences { get => _xlateReferences; set => _xlateReferences = value; }
    }

    public partial struct TypedValue : IEquatable<TypedValue>
    {
        short _code;
        object _value;
        public TypedValue(int typeCode) { _code = (short)typeCode; _value = null; }
        public TypedValue(int typeCode, object value) { _code = (short)typeCode; _value = value; }
        public short TypeCode => _code;
        public object Value => _value;
        public bool Equals(TypedValue other) => other._code == _code && Equals(other._value, _value);
        public override bool Equals(object obj) => obj is TypedValue t && Equals(t);
        public override int GetHashCode() => _code ^ (_value?.GetHashCode() ?? 0);
        public static bool operator ==(TypedValue a, TypedValue b) => a.Equals(b);
        public static bool operator !=(TypedValue a, TypedValue b) => !a.Equals(b);
        public override string ToString() => "(" + _code + "," + _value + ")";
    }

    public sealed partial class ResultBuffer : IEnumerable<TypedValue>, IDisposable
    {
        readonly List<TypedValue> _values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { _values.AddRange(values); }
        public void Add(TypedValue value) => _values.Add(value);
        public void Add(object value) => _values.Add((TypedValue)value);
        public TypedValue[] AsArray() => _values.ToArray();
        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(_values);
        IEnumerator<TypedValue> IEnumerable<TypedValue>.GetEnumerator() => _values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _values.GetEnumerator();
        public void Dispose() { }
        public override string ToString() => "(" + string.Join(" ", _values) + ")";
    }

    public sealed partial class ResultBufferEnumerator : IEnumerator<TypedValue>
    {
        readonly List<TypedValue> _values;
        int _index = -1;
        internal ResultBufferEnumerator(List<TypedValue> values) { _values = values; }
        public TypedValue Current => _values[_index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++_index < _values.Count;
        public void Reset() => _index = -1;
        public void Dispose() { }
    }

    public enum DxfCode
    {
        Invalid = -9999, Operator = -4, Start = 0, Text = 1, XTextString = 3, ShapeName = 2, BlockName = 2, AttributeTag = 2,
        SymbolTableName = 2, MlineStyleName = 2, SymbolTableRecordName = 2, AttributePrompt = 3, DimStyleName = 3,
        LinetypeProse = 3, TextFontFile = 3, Description = 3, DimPostString = 3, TextBigFontFile = 4, CLShapeName = 4,
        SymbolTableRecordComments = 4, Handle = 5, DimensionBlock = 5, LinetypeName = 6, TextStyleName = 7, LayerName = 8,
        CLShapeText = 9, XCoordinate = 10, YCoordinate = 20, ZCoordinate = 30, Elevation = 38, Thickness = 39,
        Real = 40, TxtSize = 40, ViewportHeight = 40, TxtStyleXScale = 41, ViewWidth = 41, ViewportAspect = 41,
        TxtStylePSize = 42, ViewLensLength = 42, ViewFrontClip = 43, ViewBackClip = 44, ShapeXOffset = 44,
        ShapeYOffset = 45, ViewHeight = 45, ShapeScale = 46, PixelScale = 47, LinetypeScale = 48, DashLength = 49,
        MlineOffset = 49, LinetypeElement = 49, Angle = 50, ViewportSnapAngle = 50, ViewportTwist = 51,
        Visibility = 60, LayerLinetype = 61, Color = 62, HasSubentities = 66, ViewportVisibility = 67,
        ViewportActive = 68, ViewportNumber = 69, Int16 = 70, ViewMode = 71, TxtStyleFlags = 71, RegAppFlags = 71,
        CircleSides = 72, LinetypeAlign = 72, ViewportZoom = 73, LinetypePdc = 73, ViewportIcon = 74, ViewportSnap = 75,
        ViewportGrid = 76, ViewportSnapStyle = 77, ViewportSnapPair = 78, Int32 = 90, Subclass = 100,
        EmbeddedObjectStart = 101, ControlString = 102, DimVarHandle = 105, UcsOrg = 110, UcsOrientationX = 111,
        UcsOrientationY = 112, XReal = 140, ViewBrightness = 141, ViewContrast = 142, Int64 = 160, XInt16 = 170,
        NormalX = 210, NormalY = 220, NormalZ = 230, XXInt16 = 270, Int8 = 280, RenderMode = 281, Bool = 290,
        XTextString2 = 300, BinaryChunk = 310, ArbitraryHandle = 320, SoftPointerId = 330, HardPointerId = 340,
        SoftOwnershipId = 350, HardOwnershipId = 360, LineWeight = 370, PlotStyleNameType = 380, PlotStyleNameId = 390,
        ExtendedInt16 = 400, LayoutName = 410, ColorRgb = 420, ColorName = 430, Alpha = 440, GradientObjType = 450,
        GradientPatType = 451, GradientTintType = 452, GradientColCount = 453, GradientAngle = 460, GradientShift = 461,
        GradientTintVal = 462, GradientColVal = 463, GradientName = 470, Comment = 999, ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001, ExtendedDataControlString = 1002, ExtendedDataLayerName = 1003,
        ExtendedDataBinaryChunk = 1004, ExtendedDataHandle = 1005, ExtendedDataXCoordinate = 1010,
        ExtendedDataWorldXCoordinate = 1011, ExtendedDataWorldXDisp = 1012, ExtendedDataWorldXDir = 1013,
        ExtendedDataYCoordinate = 1020, ExtendedDataWorldYCoordinate = 1021, ExtendedDataWorldYDisp = 1022,
        ExtendedDataWorldYDir = 1023, ExtendedDataZCoordinate = 1030, ExtendedDataWorldZCoordinate = 1031,
        ExtendedDataWorldZDisp = 1032, ExtendedDataWorldZDir = 1033, ExtendedDataReal = 1040, ExtendedDataDist = 1041,
        ExtendedDataScale = 1042, ExtendedDataInteger16 = 1070, ExtendedDataInteger32 = 1071
    }

    public enum LispDataType
    {
        None = 5000, Double = 5001, Point2d = 5002, Int16 = 5003, Angle = 5004, Text = 5005, ObjectId = 5006,
        SelectionSet = 5007, Orientation = 5008, Point3d = 5009, Int32 = 5010, Void = 5014, ListBegin = 5016,
        ListEnd = 5017, DottedPair = 5018, Nil = 5019, DxfGroup = 5020, T_atom = 5021
    }
}
