/*
 * Start fills MyCommands' static fields once per test process, guarded by started. On every call
 * it then clears the script answers, discards messages, adds a new document and queues that test's
 * answers. Db always reads the active document, so the helpers act on the drawing that the latest
 * Start added. ModelSpace and Add each run their own transaction. Tests share these statics and
 * the active document, hence the assembly attribute that runs them one at a time.
 */
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SkaiTopas.Tests
{
    // Sets up what IExtensionApplication.Initialize sets up before the licence check, and gives each test a new
    // drawing with the command script's answers.
    internal static class Plugin
    {
        static bool started;

        internal static Document Start(params string[] answers)
        {
            if (!started)
            {
                // This is set first because ReadTemplate looks for the template drawings in this
                // folder.
                MyCommands.MyAssemblyPath = Path.GetDirectoryName(typeof(MyCommands).Assembly.Location);
                MyCommands.MyAssemblyName = typeof(MyCommands).Assembly.GetName().Name;
                MyCommands.TemplateDatabase = ReadTemplate("SkaiTopas3_GKTR_3.01.2023.dwg");
                MyCommands.SKadaTemplateDatabase = ReadTemplate("SkaiTopas3_SKada.dwg");
                MyCommands.DataSet = new SkaiTopasDataSet();
                MyCommands.AppFunctions = new MyDwgSubroutines();
                MyCommands.MyActivityDetails = new ActivityDetails();
                MyCommands.MyActivityDetails.InitializeDefaultSpecialistai();
                // The licence state as the constructors take it: the tests start behind the check.
                MyCommands.CoordExDwgSubroutines = new EvleTec.DwgSubroutines(true);
                MyCommands.KELDDwgSubroutines = new RenraVo.DwgSubroutines(true);
                started = true;
            }
            // Clearing drops answers that a previous test left unused; TextWriter.Null discards
            // messages until a test installs its own writer.
            ScriptInput.Clear();
            ScriptInput.Output = TextWriter.Null;
            Document doc = Application.DocumentManager.Add(null);
            ScriptInput.Enqueue(answers);
            return doc;
        }

        static Database ReadTemplate(string name)
        {
            // Creates a database with no default drawing and no document; CloseInput(true) loads
            // it fully so the file is released.
            var db = new Database(false, true);
            db.ReadDwgFile(Path.Combine(MyCommands.MyAssemblyPath, name), FileShare.Read, true, null);
            db.CloseInput(true);
            return db;
        }

        internal static Database Db => Application.DocumentManager.MdiActiveDocument.Database;

        // Entities of model space of the active drawing.
        internal static Entity[] ModelSpace()
        {
            using (Transaction tr = Db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServicesModelSpace(), OpenMode.ForRead);
                return ms.Cast<ObjectId>().Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).ToArray();
            }
        }

        static ObjectId SymbolUtilityServicesModelSpace()
        {
            // Opens a transaction of its own, which is nested inside the caller's when called from
            // ModelSpace.
            using (Transaction tr = Db.TransactionManager.StartTransaction())
                return ((BlockTable)tr.GetObject(Db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace];
        }

        // Adds an entity to model space and gives back its handle as the script names it.
        internal static string Add(Entity entity)
        {
            using (Transaction tr = Db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(Db.CurrentSpaceId, OpenMode.ForWrite);
                ms.AppendEntity(entity);
                tr.AddNewlyCreatedDBObject(entity, true);
                tr.Commit();
            }
            // The handle string is hexadecimal; PolylineTests.Id parses it back, and script
            // answers use it to select the entity.
            return entity.Handle.ToString();
        }
    }
}
