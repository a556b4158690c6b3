// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Runtime): written for the SkaiTopas plug-in.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags
    {
        Modal = 0, Transparent = 1, UsePickSet = 2, Redraw = 4, NoPerspective = 8, NoMultiple = 16,
        NoTileMode = 32, NoPaperSpace = 64, NoOem = 256, Undefined = 512, InProgress = 1024, Defun = 2048,
        NoNewStack = 65536, NoInternalLock = 131072, DocReadLock = 524288, DocExclusiveLock = 1048576,
        Session = 2097152, Interruptible = 4194304, NoHistory = 8388608, NoUndoMarker = 16777216,
        NoBlockEditor = 33554432, NoActionRecording = 67108864, ActionMacro = 134217728, NoInferConstraint = 1073741824
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public partial class CommandMethodAttribute : Attribute
    {
        public string GroupName { get; }
        public string GlobalName { get; }
        public string LocalizedNameId { get; }
        public CommandFlags Flags { get; }
        public CommandMethodAttribute(string globalName) : this(null, globalName, null, CommandFlags.Modal) { }
        public CommandMethodAttribute(string globalName, CommandFlags flags) : this(null, globalName, null, flags) { }
        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags) : this(groupName, globalName, null, flags) { }
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags)
        {
            GroupName = groupName; GlobalName = globalName; LocalizedNameId = localizedNameId; Flags = flags;
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public partial class LispFunctionAttribute : Attribute
    {
        public string GlobalName { get; }
        public string LocalizedNameId { get; }
        public LispFunctionAttribute(string globalName) : this(globalName, null) { }
        public LispFunctionAttribute(string globalName, string localizedNameId) { GlobalName = globalName; LocalizedNameId = localizedNameId; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public enum ErrorStatus
    {
        OK = 0, NotImplementedYet = 3, InvalidInput = 5, AmbiguousInput = 7, AmbiguousOutput = 8, OutOfMemory = 9,
        InvalidIndex = 11, InvalidOpenState = 13, NullObjectId = 18, NotApplicable = 22, DuplicateKey = 27,
        KeyNotFound = 28, InvalidKey = 30, DuplicateRecordName = 32, InvalidExtents = 38, NullExtents = 40,
        NotOpenForWrite = 51, NotInDatabase = 52, NoDatabase = 53, WasErased = 55, WasOpenedForWrite = 64,
        WasOpenedForRead = 65, NotThatKindOfClass = 67, InvalidBlockName = 68, InvalidDxfCode = 72, InvalidLayer = 76,
        BadDxfSequence = 77, FileNotFound = 81, AlreadyInDb = 96, OnLockedLayer = 98, DegenerateGeometry = 100,
        ObjectToBeDeleted = 101, InvalidPlotSettings = 110, ArgumentOutOfRange = 114, WrongDatabase = 146,
        HatchLoopTypeInvalid = 130, UserBreak = 5001, KeyWordNotFound = 5008, InvalidContext = 5015
    }

    public partial class Exception : System.Exception
    {
        public ErrorStatus ErrorStatus { get; }
        public Exception() : this(ErrorStatus.OK) { }
        public Exception(ErrorStatus status) : base("e" + status) { ErrorStatus = status; }
        public Exception(ErrorStatus status, string message) : base(message) { ErrorStatus = status; }
    }

    public partial class DisposableWrapper : IDisposable
    {
        /// <summary>
        /// IsDisposed always reads false and Dispose does nothing in this stub, unlike AutoCAD,
        /// where Dispose releases the wrapped unmanaged object and IsDisposed then reads true.
        /// </summary>
        public bool IsDisposed => false;
        public virtual void Dispose() { }
    }

    public partial class RXObject : DisposableWrapper
    {
        public static RXClass GetClass(Type type) => RXClass.GetClass(type);
    }

    public partial class RXClass
    {
        public Type Type { get; }
        static readonly System.Collections.Generic.Dictionary<string, string> names = new System.Collections.Generic.Dictionary<string, string>
        {
            ["DBPoint"] = "AcDbPoint", ["Polyline2d"] = "AcDb2dPolyline", ["Polyline3d"] = "AcDb3dPolyline",
            ["PolylineVertex3d"] = "AcDb3dPolylineVertex", ["Vertex2d"] = "AcDb2dVertex", ["DBText"] = "AcDbText",
            ["AttributeReference"] = "AcDbAttribute", ["DrawOrderTable"] = "AcDbSortentsTable",
        };
        public string Name => names.TryGetValue(Type.Name, out string n) ? n : "AcDb" + Type.Name;
        public string DxfName => Autodesk.AutoCAD.DatabaseServices.DxfNames.Of(Type);
        RXClass(Type type) { Type = type; }
        static readonly System.Collections.Generic.Dictionary<Type, RXClass> classes = new System.Collections.Generic.Dictionary<Type, RXClass>();
        public static RXClass GetClass(Type type)
        {
            lock (classes)
            {
                if (!classes.TryGetValue(type, out RXClass c)) classes[type] = c = new RXClass(type);
                return c;
            }
        }
        public bool IsDerivedFrom(RXClass other) => other != null && other.Type.IsAssignableFrom(Type);
        public override string ToString() => Name;
    }
}
