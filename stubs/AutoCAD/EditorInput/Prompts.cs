// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.EditorInput): written for the SkaiTopas plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None = 5000, Modeless = 5027, Other = 5028, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }

    public partial class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult) { Status = status; StringResult = stringResult; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
        public override string ToString() => "(" + Status + "," + StringResult + ")";
    }

    public partial class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, string stringResult, Point3d value = default) : base(status, stringResult) { Value = value; }
        public Point3d Value { get; }
    }

    public partial class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, string stringResult, double value = 0) : base(status, stringResult) { Value = value; }
        public double Value { get; }
    }

    public partial class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus status, string stringResult, int value = 0) : base(status, stringResult) { Value = value; }
        public int Value { get; }
    }

    public partial class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, string stringResult, ObjectId id = default, Point3d picked = default) : base(status, stringResult)
        { ObjectId = id; PickedPoint = picked; }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }

    public partial class PromptNestedEntityResult : PromptEntityResult
    {
        readonly ObjectId[] _containers;
        internal PromptNestedEntityResult(PromptStatus status, string stringResult, ObjectId id = default, Point3d picked = default,
            Matrix3d transform = default, ObjectId[] containers = null) : base(status, stringResult, id, picked)
        { Transform = transform; _containers = containers ?? new ObjectId[0]; }
        public Matrix3d Transform { get; }
        // Innermost block reference first, as AutoCAD gives them.
        public ObjectId[] GetContainers() => (ObjectId[])_containers.Clone();
    }

    public partial class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value = null) : base(status, null) { Value = value; }
        public SelectionSet Value { get; }
    }

    public partial class Keyword
    {
        internal Keyword(string globalName, string localName, string displayName, bool visible, bool enabled)
        { GlobalName = globalName; LocalName = localName; DisplayName = displayName; Visible = visible; Enabled = enabled; }
        public string GlobalName { get; set; }
        public string LocalName { get; set; }
        public string DisplayName { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
    }

    public partial class KeywordCollection : IEnumerable<Keyword>
    {
        readonly List<Keyword> _items = new List<Keyword>();
        string _default;

        public void Add(string globalName) => Add(globalName, globalName, globalName, true, true);
        public void Add(string globalName, string localName, string displayName, bool visible, bool enabled)
            => _items.Add(new Keyword(globalName, localName, displayName, visible, enabled));
        public void Clear() { _items.Clear(); _default = null; }
        public int Count => _items.Count;
        public Keyword this[int index] => _items[index];

        public string Default { get => _default; set => _default = value; }

        public string GetDisplayString(bool showNoDefault)
        {
            var shown = _items.Where(k => k.Visible).Select(k => k.DisplayName).ToList();
            if (shown.Count == 0) return "";
            string s = "[" + string.Join("/", shown) + "]";
            return showNoDefault || _default == null ? s : s + " <" + _default + ">";
        }

        // Case-insensitive match of the global or local name, else of the capitals a name starts with (SAveas: SA),
        // else of a unique prefix; "_" asks for a global name.
        internal Keyword Match(string input)
        {
            bool globalOnly = input.StartsWith("_");
            string s = globalOnly ? input.Substring(1) : input;
            if (s.Length == 0) return null;
            var live = _items.Where(k => k.Enabled).ToList();
            Keyword exact = live.FirstOrDefault(k => Same(k.GlobalName, s) || !globalOnly && Same(k.LocalName, s));
            if (exact != null) return exact;
            // Only the capitals at the start of a name count as its short form here, and any
            // unique prefix is accepted. AutoCAD also takes inner capitals (eXit: X) and refuses
            // input shorter than the capitals.
            var byCapitals = live.Where(k => Same(Capitals(k.GlobalName), s) || !globalOnly && Same(Capitals(k.LocalName), s)).ToList();
            if (byCapitals.Count == 1) return byCapitals[0];
            var byPrefix = live.Where(k => Starts(k.GlobalName, s) || !globalOnly && Starts(k.LocalName, s)).ToList();
            return byPrefix.Count == 1 ? byPrefix[0] : null;
        }

        static string Capitals(string name) => name == null ? "" : new string(name.TakeWhile(char.IsUpper).ToArray());

        internal string DefaultGlobalName => _default == null ? null : _items.FirstOrDefault(k => Same(k.GlobalName, _default) || Same(k.LocalName, _default))?.GlobalName ?? _default;

        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        static bool Starts(string a, string prefix) => a != null && a.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);

        public IEnumerator<Keyword> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    public abstract partial class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; } = true;

        // The prompt as the command line shows it: message, [keywords] and <default> (the message alone where
        // the keywords are not to be appended).
        internal string Compose(string defaultText)
        {
            string kw = Keywords.GetDisplayString(true);
            if (!AppendKeywordsToMessage || kw.Length == 0 && defaultText == null) return Message ?? "";
            string m = (Message ?? "").TrimEnd();
            if (m.EndsWith(":")) m = m.Substring(0, m.Length - 1).TrimEnd();
            if (kw.Length > 0) m += (m.Length > 0 && !m.EndsWith("\n") ? " " : "") + kw;
            if (defaultText != null) m += " <" + defaultText + ">";
            return m + ": ";
        }
    }

    public partial class PromptCornerOptions : PromptOptions
    {
        public PromptCornerOptions(string message, Point3d basePoint) : base(message) { BasePoint = basePoint; UseBasePoint = true; }
        internal PromptCornerOptions(string message) : base(message) { }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
    }

    public partial class PromptPointOptions : PromptCornerOptions
    {
        public PromptPointOptions(string message) : base(message) { }
    }

    public abstract partial class PromptNumericalOptions : PromptOptions
    {
        protected PromptNumericalOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
        public bool AllowNegative { get; set; } = true;
        public bool AllowZero { get; set; } = true;
        public bool UseDefaultValue { get; set; }
    }

    public partial class PromptDoubleOptions : PromptNumericalOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }
        public double DefaultValue { get; set; }
    }

    public partial class PromptDistanceOptions : PromptDoubleOptions
    {
        public PromptDistanceOptions(string message) : base(message) { }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public bool Only2d { get; set; }
    }

    public partial class PromptIntegerOptions : PromptNumericalOptions
    {
        public PromptIntegerOptions(string message) : base(message) { }
        public int DefaultValue { get; set; }
        public int LowerLimit { get; set; } = int.MinValue;
        public int UpperLimit { get; set; } = int.MaxValue;
    }

    public partial class PromptAngleOptions : PromptOptions
    {
        public PromptAngleOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
        public bool AllowZero { get; set; } = true;
        public double DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public partial class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        public bool AllowSpaces { get; set; }
        public string DefaultValue { get; set; } = "";
        public bool UseDefaultValue { get; set; }
    }

    public partial class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
    }

    public partial class PromptEntityOptions : PromptOptions
    {
        internal readonly List<(Type type, bool exact)> _allowed = new List<(Type, bool)>();
        internal string _reject;
        public PromptEntityOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowObjectOnLockedLayer { get; set; }
        public void SetRejectMessage(string message) { _reject = message; }
        // AutoCAD wants the reject message set before any class is allowed.
        public void AddAllowedClass(Type type, bool exactMatch)
        {
            if (_reject == null) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NotApplicable);
            _allowed.Add((type, exactMatch));
        }
        internal bool Allows(Type t) => _allowed.Count == 0 || _allowed.Any(a => a.exact ? a.type == t : a.type.IsAssignableFrom(t));
    }

    public partial class PromptFileNameResult : PromptResult
    {
        internal PromptFileNameResult(PromptStatus status, string stringResult) : base(status, stringResult) { }
    }

    public abstract partial class PromptFileOptions : PromptOptions
    {
        protected PromptFileOptions(string message) : base(message) { }
        public string Filter { get; set; }
        public string InitialDirectory { get; set; }
        public string InitialFileName { get; set; }
    }

    public partial class PromptOpenFileOptions : PromptFileOptions
    {
        public PromptOpenFileOptions(string message) : base(message) { }
    }

    public partial class PromptSaveFileOptions : PromptFileOptions
    {
        public PromptSaveFileOptions(string message) : base(message) { }
    }

    public partial class PromptNestedEntityOptions : PromptOptions
    {
        public PromptNestedEntityOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
    }
}
