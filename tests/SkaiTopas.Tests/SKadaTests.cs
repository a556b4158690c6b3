/*
 * Tests that each run one plug-in command on a drawing set up in code and then check what it drew
 * or printed. Each test first calls Plugin.Start, which in the theory also takes point strings and
 * "*Cancel*". The helpers then insert template blocks with attributes, draw polylines or create
 * layers, each in a transaction it commits itself, so the entities are stored before the command
 * reads them. Answers to the command's prompts are queued in order through ScriptInput.Enqueue,
 * and ScriptInput.Output captures the command's messages.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace SkaiTopas.Tests
{
    public class SKadaTests
    {
        // Inserts a block of the plug-in's template with its attributes filled (tag, value, tag, value...).
        internal static string Block(string name, double x, double y, params string[] tagValues)
        {
            Database db = Plugin.Db;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                // The definition is copied from the template only when the drawing lacks it, so
                // later inserts of the same name reuse it.
                if (!bt.Has(name)) db.CopyReplaceBlockFromTemplateDatabase(tr, name);
                var def = (BlockTableRecord)tr.GetObject(bt[name], OpenMode.ForRead);
                var br = new BlockReference(new Point3d(x, y, 0), def.ObjectId);
                ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(br);
                tr.AddNewlyCreatedDBObject(br, true);
                // The attribute references have to be appended from the definition before their
                // values can be filled by tag.
                br.NewBlockRefAppendAttribFromBlockDef(tr, def);
                var data = new Dictionary<string, string>();
                // The arguments are read as tag, value pairs, so an odd count throws
                // IndexOutOfRangeException on the last tag, and a repeated tag keeps its later
                // value.
                for (int i = 0; i < tagValues.Length; i += 2) data[tagValues[i]] = tagValues[i + 1];
                br.FillAttribRefValues2020(tr, data);
                tr.Commit();
                // Tests queue this handle string as the answer to a prompt for an entity.
                return br.Handle.ToString();
            }
        }

        internal static Dictionary<string, string> Attributes(BlockReference br)
        {
            // Opens a transaction only to read the values, which come back keyed by attribute tag.
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
                return br.GetAllAttribRefValues(tr);
        }

        internal static BlockReference[] Blocks(string name)
            => Plugin.ModelSpace().OfType<BlockReference>().Where(b => b.Name == name).ToArray();

        static Polyline Pline(string layer, bool closed, params double[] xy)
        {
            var pl = new Polyline { Layer = layer, Closed = closed };
            // Vertex i/2 takes the pair at xy[i], xy[i+1], with zero bulge and zero widths, so
            // every segment is straight.
            for (int i = 0; i < xy.Length; i += 2) pl.AddVertexAt(i / 2, new Point2d(xy[i], xy[i + 1]), 0, 0, 0);
            return pl;
        }

        static void Layers(params string[] names)
        {
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                // Creates each named layer, so polylines can be placed on it before the command
                // runs.
                foreach (string n in names) Plugin.Db.SetLayer(tr, n, 7, "Continuous", -3, "", false);
                tr.Commit();
            }
        }

        [Fact]
        public void SKADA_3x09_Duomenys_PlacesManholeDataAtEachCard()
        {
            Plugin.Start();
            string cover = Block("3321", 0, 0, "Altitude", "101.00");
            Block("3309", 500100, 6100200, "Nom_nr", "S", "Kort_nr", "12", "Ireng_pav", "Lietaus nuotakyno šulinys",
                "Medziaga", "g/b", "Matm_dug", "1000", "Altitude", "100.50", "H_apacia", "98.70", "H_va1", "98.20", "H_vv2", "-");
            // The cover picked first is not a card: the filter drops it and the prompt asks again.
            ScriptInput.Enqueue(cover, "ALL");

            MyCommands.AppFunctions.SKADA_3x09_Duomenys();

            // The label is inserted at the card's own position, not at the cover's.
            BlockReference label = Assert.Single(Blocks("NuotSalinTinkl_Sulinys"));
            Assert.Equal(new Point3d(500100, 6100200, 0), label.Position);
            Assert.Equal("pazymejimai_NuotSalinTinkl", label.Layer);
            Dictionary<string, string> a = Attributes(label);
            // Kort_nr is joined to Nom_nr with an underscore: "S" and "12" give "S_12".
            Assert.Equal("S_12", a["Zymejimas"]);
            Assert.Equal("Šulinys", a["Pavadinimas"]);
            Assert.Equal("1000.00", a["Skersmuo"]);
            Assert.Equal("", a["Ilgis"]);
            Assert.Equal("2.30", a["Gylis"]);
            // X and Y are swapped against the drawing axes: KoordinateX holds the y value 6100200
            // and KoordinateY the x value 500100, each with two decimals.
            Assert.Equal("6100200.00", a["KoordinateX"]);
            Assert.Equal("500100.00", a["KoordinateY"]);
        }

        [Fact]
        public void SKADA_VamzdynoGylis_WritesMeanDepthBetweenPipeEnds()
        {
            Plugin.Start();
            Plugin.Db.Ltscale = 2;
            // A height point whose Altitude value is empty.
            string empty = Block("2121", 5, 5, "Altitude", "");
            string pipeStart = Block("2121", 0, 0, "Altitude", "100.00");
            string groundStart = Block("2121", 0, 3, "Altitude", "101.80");
            string pipeEnd = Block("2121", 20, 10, "Altitude", "99.50");
            string groundEnd = Block("2121", 20, 13, "Altitude", "101.10");

            // A height point without a height stops the command with nothing drawn.
            ScriptInput.Enqueue(empty);
            MyCommands.AppFunctions.SKADA_VamzdynoGylis();
            Assert.Empty(Plugin.ModelSpace().OfType<DBText>());

            // Picks are queued in the order pipe start, ground start, pipe end, ground end.
            ScriptInput.Enqueue(pipeStart, groundStart, pipeEnd, groundEnd);
            MyCommands.AppFunctions.SKADA_VamzdynoGylis();

            DBText text = Assert.Single(Plugin.ModelSpace().OfType<DBText>());
            // Start depth 101.80 − 100.00 = 1.80 and end depth 101.10 − 99.50 = 1.60 give a mean
            // of 1.70.
            Assert.Equal("gylis = 1.70", text.TextString);
            // The text sits at the midpoint of the pipe ends (0,0) and (20,10).
            Assert.Equal(new Point3d(10, 5, 0), text.Position);
            // The text height equals the Ltscale of 2 set above.
            Assert.Equal(2, text.Height);
            Assert.Equal("_SKADA_VAMZDYNU_GYLIAI", text.Layer);
        }

        [Theory]
        [InlineData("SKADA_LaiptuKryptis", "db_Laiptu-kryptis", "laiptai")]
        [InlineData("SKADA_Durys", "db_Durys", "langai-durys")]
        [InlineData("SKADA_Langas", "db_Langas", "langai-durys")]
        [InlineData("SKADA_Anga", "db_Anga", "langai-durys")]
        [InlineData("SKADA_DurysMedPertv", "db_Durys-medineje-pertvaroje", "langai-durys")]
        [InlineData("SKADA_LangasMedPertv", "db_Langas-medineje-pertvaroje", "langai-durys")]
        public void SKADA_PlanBlocks_InsertTheTemplateBlockAtTrueSizeUntilEsc(string method, string block, string layer)
        {
            Plugin.Start("10,20", "30,40", "*Cancel*");
            // Ltscale is set to 5, yet the assertions below expect scale 1, so the plan blocks
            // must not follow Ltscale.
            Plugin.Db.Ltscale = 5;

            // Calls the named public command method by reflection on MyCommands.AppFunctions.
            typeof(MyDwgSubroutines).GetMethod(method).Invoke(MyCommands.AppFunctions, null);

            BlockReference[] placed = Blocks(block);
            // The positions must match the points given to Plugin.Start, in the same order.
            Assert.Equal(new[] { new Point3d(10, 20, 0), new Point3d(30, 40, 0) }, placed.Select(b => b.Position));
            Assert.All(placed, b => Assert.Equal(new Scale3d(1), b.ScaleFactors));
            Assert.All(placed, b => Assert.Equal(layer, b.Layer));
        }

        [Fact]
        public void SKADA_AsiesKadNr_ListsParcelsTheAxesCross()
        {
            Plugin.Start();
            var output = new StringWriter();
            ScriptInput.Output = output;
            Layers("Asis", "ZK3_ZemesSklypai");
            // Each square parcel below is 20 by 20 and crosses this axis (0,0)–(100,0) when its y
            // range spans 0.
            Plugin.Add(Pline("Asis", false, 0, 0, 100, 0));

            // No parcels yet: the command says so.
            MyCommands.AppFunctions.SKADA_AsiesKadNr();
            Assert.Contains("Brėžinyje nėra žemės sklypų laužčių (ZK3_ZemesSklypai)!", output.ToString());

            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                // The application name must be registered before XData can be attached under it.
                var regApps = (RegAppTable)tr.GetObject(Plugin.Db.RegAppTableId, OpenMode.ForWrite);
                var app = new RegAppTableRecord { Name = "KADASTRO_NR" };
                regApps.Add(app);
                tr.AddNewlyCreatedDBObject(app, true);
                tr.Commit();
            }
            void Parcel(double x, double y, string number)
            {
                Polyline p = Pline("ZK3_ZemesSklypai", true, x, y, x + 20, y, x + 20, y + 20, x, y + 20);
                // Group code 1001 names the registered application and 1000 holds the string
                // value.
                if (number != null) p.XData = new ResultBuffer(new TypedValue(1001, "KADASTRO_NR"), new TypedValue(1000, number));
                Plugin.Add(p);
            }
            // Parcels at x 60, 10, 30 and 80 cross the axis; the one at y 50 lies above it.
            Parcel(60, -10, "4400-0002:0002");
            Parcel(10, -10, "4400-0001:0001");
            Parcel(10, 50, "4400-0003:0003");
            Parcel(30, -5, "4400-0002:0002");
            // This parcel crosses the axis but has no number, so it is expected not to be listed.
            Parcel(80, -10, null);
            // Clearing the output leaves only the second run's text for the comparison.
            output.GetStringBuilder().Clear();

            MyCommands.AppFunctions.SKADA_AsiesKadNr();

            // The repeated number appears once, and the order follows the order the parcels were
            // added, not their position along the axis.
            Assert.Equal("4400-0002:0002, 4400-0001:0001", output.ToString().Trim());
        }
    }
}
