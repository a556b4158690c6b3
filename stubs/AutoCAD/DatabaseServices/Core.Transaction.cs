// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
// Commit keeps the changes; Abort (also Dispose without Commit) puts back every object touched and drops those added.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class TransactionManager
    {
        readonly Database _db;
        internal readonly List<Transaction> _open = new List<Transaction>();

        internal TransactionManager(Database db) { _db = db; }

        public Transaction TopTransaction => _open.LastOrDefault(t => !(t is OpenCloseTransaction));
        public int NumberOfActiveTransactions => _open.Count(t => !(t is OpenCloseTransaction));

        public Transaction StartTransaction() => Push(new Transaction(this));
        public OpenCloseTransaction StartOpenCloseTransaction() => (OpenCloseTransaction)Push(new OpenCloseTransaction(this));

        Transaction Push(Transaction t) { _open.Add(t); return t; }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            // Throws with status NoDatabase and the text eNoActiveTransactions, whereas AutoCAD
            // uses the NoActiveTransactions status, so catch code that checks ErrorStatus sees a
            // different value.
            Transaction top = TopTransaction ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoDatabase, "eNoActiveTransactions");
            return top.GetObject(id, mode, openErased, forceOpenOnLockedLayer);
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add) => TopTransaction?.AddNewlyCreatedDBObject(obj, add);
        /// <summary>
        /// These three do nothing here, whereas in AutoCAD they queue pending changes and push them
        /// to the display.
        /// </summary>
        public void QueueForGraphicsFlush() { }
        public void FlushGraphics() { }
        public void EnableGraphicsFlush(bool doEnable) { }

        internal void Snapshot(DBObject obj)
        {
            foreach (Transaction t in _open) t.Keep(obj);
        }

        internal void Created(DBObject obj)
        {
            if (_open.Count > 0) _open[_open.Count - 1]._created.Add(obj);
        }

        internal bool IsCreatedInOpenTransaction(long handle) => _open.Any(t => t._created.Any(o => o._handle == handle));

        internal bool IsOpenForWriteInOther(Transaction self, DBObject obj) => _open.Any(t => t != self && t._writers.Contains(obj));

        internal void Close(Transaction t) => _open.Remove(t);
    }

    public partial class Transaction : IDisposable
    {
        readonly TransactionManager _tm;
        readonly Dictionary<DBObject, string> _states = new Dictionary<DBObject, string>();
        internal readonly List<DBObject> _created = new List<DBObject>();
        internal readonly HashSet<DBObject> _writers = new HashSet<DBObject>();
        bool _ended;

        internal Transaction(TransactionManager tm) { _tm = tm; }

        public TransactionManager TransactionManager => _tm;
        public bool IsDisposed => _ended;

        internal void Keep(DBObject obj)
        {
            if (_created.Contains(obj) || _states.ContainsKey(obj)) return;
            _states[obj] = DwgFormat.State(obj);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        public virtual DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            DBObject obj = Open(id, mode, openErased);
            if (obj._db != null && obj._db.TransactionManager == _tm) _tm.Snapshot(obj);
            else Keep(obj);
            if (mode == OpenMode.ForWrite) { obj._write = true; _writers.Add(obj); }
            else if (!_writers.Contains(obj) && !_tm.IsOpenForWriteInOther(this, obj)) obj._write = false;
            return obj;
        }

        internal static DBObject Open(ObjectId id, OpenMode mode, bool openErased)
        {
            if (id.IsNull) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NullObjectId);
            DBObject obj = id.Resolve() ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "eUnknownHandle");
            if (obj._erased && !openErased) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.WasErased);
            if (mode == OpenMode.ForWrite) obj._write = true;
            obj._read = true;
            return obj;
        }

        public virtual void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (obj._db == null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotInDatabase);
            if (add) { if (!_created.Contains(obj)) _created.Add(obj); _writers.Add(obj); }
        }

        public virtual void Commit()
        {
            if (_ended) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidContext, "Transaction already ended");
            End();
            // An enclosing transaction takes over what this one changed, so that its Abort puts it back too.
            Transaction parent = _tm._open.LastOrDefault(t => !(t is OpenCloseTransaction) == !(this is OpenCloseTransaction));
            if (parent != null)
            {
                foreach (var kv in _states) if (!parent._states.ContainsKey(kv.Key) && !parent._created.Contains(kv.Key)) parent._states[kv.Key] = kv.Value;
                parent._created.AddRange(_created);
            }
        }

        public virtual void Abort()
        {
            if (_ended) return;
            End();
            foreach (var kv in _states) DwgFormat.Restore(kv.Key, kv.Value);
            foreach (DBObject o in _created)
            {
                Database db = o._db;
                if (db == null) continue;
                if (o._owner.Resolve() is DBObject owner) owner.ForgetChild(o.ObjectId);
                db.RemoveObject(o);
            }
        }

        void End()
        {
            _ended = true;
            _tm.Close(this);
            foreach (DBObject o in _writers) if (!_tm.IsOpenForWriteInOther(this, o)) o._write = false;
        }

        public void Dispose() { if (!_ended) Abort(); }
    }

    public partial class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(TransactionManager tm) : base(tm) { }
    }

    public abstract partial class DBObject
    {
        // Removes a reference to an owned object that is taken out of the database.
        internal virtual void ForgetChild(ObjectId id) { }
    }
}
