// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.ApplicationServices): written for the SkaiTopas plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed partial class Document
    {
        internal Document(Database database, string name)
        {
            Database = database;
            Name = name;
            Editor = new Editor(this);
            Window = new DocumentWindow(this);
        }

        public Database Database { get; }
        public Editor Editor { get; }
        public string Name { get; internal set; }
        public DocumentWindow Window { get; }
        // The global name of the command running in this document, "" when none runs.
        public string CommandInProgress { get; internal set; } = "";
        internal int LockCount;

        // Not in AutoCAD's API: what SendStringToExecute queued, one command-line input per entry, for the host.
        public Queue<string> PendingCommands { get; } = new Queue<string>();

        public DocumentLock LockDocument() => new DocumentLock(this);

        // As at AutoCAD's command line, a newline or a space ends each input.
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // echoCommand and wrapUpInactiveDoc are ignored here. In AutoCAD, echoCommand decides
            // whether the input shows at the command line, and the input is then run; here the
            // inputs are only queued.
            var input = new StringBuilder();
            bool pending = false;
            for (int i = 0; i < command.Length; i++)
            {
                char c = command[i];
                if (c == '\r' && i + 1 < command.Length && command[i + 1] == '\n') continue;
                if (c == '\n' || c == '\r' || c == ' ') { PendingCommands.Enqueue(input.ToString()); input.Clear(); pending = false; }
                else { input.Append(c); pending = true; }
            }
            if (pending) PendingCommands.Enqueue(input.ToString());
            if (activate) Core.Application.DocumentManager.MdiActiveDocument = this;
        }
    }

    public sealed partial class DocumentLock : IDisposable
    {
        Document _doc;
        internal DocumentLock(Document doc) { _doc = doc; doc.LockCount++; }
        public void Dispose() { if (_doc != null) { _doc.LockCount--; _doc = null; } }
    }

    public partial class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public sealed partial class DocumentCollection : IEnumerable
    {
        readonly List<Document> _docs = new List<Document>();
        Document _active;
        int _drawings;

        internal DocumentCollection() { }

        public int Count => _docs.Count;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;

        // Activating a document makes its database the working database.
        public Document MdiActiveDocument
        {
            get => _active;
            set
            {
                if (value != null && !_docs.Contains(value)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
                _active = value;
                HostApplicationServices.WorkingDatabase = value?.Database;
            }
        }

        // A new drawing "DrawingN.dwg" from the template (none: a default drawing), made the active document.
        public Document Add(string templateFileName)
        {
            Database db;
            if (string.IsNullOrEmpty(templateFileName)) db = new Database(true, false);
            else
            {
                db = new Database(false, false);
                db.ReadDwgFile(templateFileName, FileShare.Read, true, null);
                db.CloseInput(true);
            }
            return Activate(new Document(db, "Drawing" + ++_drawings + ".dwg"));
        }

        public Document Open(string fileName, bool forReadOnly)
        {
            // forReadOnly is ignored, so the drawing is read the same way either way. AutoCAD
            // opens it read-only when forReadOnly is true.
            var db = new Database(false, false);
            db.ReadDwgFile(fileName, FileShare.Read, true, null);
            db.CloseInput(true);
            return Activate(new Document(db, Path.GetFullPath(fileName)));
        }

        Document Activate(Document doc)
        {
            _docs.Add(doc);
            MdiActiveDocument = doc;
            return doc;
        }

        // Closes a document as AutoCAD does when a drawing is closed or the program ends.
        internal void Close(Document doc)
        {
            if (!_docs.Contains(doc)) return;
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(doc));
            _docs.Remove(doc);
            if (_active == doc) MdiActiveDocument = _docs.LastOrDefault();
        }

        public IEnumerator GetEnumerator() => _docs.ToList().GetEnumerator();
    }
}
