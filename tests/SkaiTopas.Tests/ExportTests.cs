/*
 * Tests for a text-file export and a point import. Each test gets its own temporary folder: the
 * name includes a GUID, the folder is created in the constructor and deleted with everything in it
 * in Dispose. Command messages go to a StringWriter through ScriptInput.Output, and the asserts
 * search it. The export test compares the whole file text, and the import test reads a file that
 * mixes separators and decimal marks.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace SkaiTopas.Tests
{
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// Format "N" writes the GUID as 32 hex digits without hyphens, so folder names from
        /// separate test instances do not clash.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "SkaiTopasTests_" + Guid.NewGuid().ToString("N"));
        readonly StringWriter output = new StringWriter();

        public ExportTests() { Directory.CreateDirectory(folder); }

        public void Dispose() { Directory.Delete(folder, true); }

        [Fact]
        public void Create3x09File_WritesTheDataOfEveryCard()
        {
            Plugin.Start();
            ScriptInput.Output = output;
            string file = Path.Combine(folder, "kortos_3x09.txt");
            // A 3321 block is not a 3x09 card, so the first run finds no cards.
            SKadaTests.Block("3321", 0, 0, "Altitude", "101.00");

            // Without cards the command says so and asks for no file: the path answers the run after.
            ScriptInput.Enqueue(file);
            // No card is found, so the queued path is not asked for here; it answers the next run.
            MyCommands.AppFunctions.Create3x09File();
            Assert.Contains("Brėžinyje nėra 3x09 EO (šulinių / kamerų)!", output.ToString());
            Assert.False(File.Exists(file));

            // Worked example from the expected text. X and Y are swapped: the point (500100,
            // 6100200) is written as KoordinateX 6100200.00 and KoordinateY 500100.00. Gylis is
            // Altitude 100.50 minus H_va1 98.20, which is 2.30. Matm_dug 1000 becomes Skersmuo
            // 1000.00.
            SKadaTests.Block("3309", 500100, 6100200, "Nom_nr", "S", "Kort_nr", "12", "Ireng_pav", "Lietaus nuotakyno šulinys",
                "Medziaga", "g/b", "Matm_dug", "1000", "Altitude", "100.50", "H_apacia", "98.70", "H_va1", "98.20");
            // Matm_dug "600x800" becomes Ilgis 600 and Plotis 800 with an empty Skersmuo. With no
            // heights given, Gylis is empty.
            SKadaTests.Block("3309", 500300, 6100400, "Nom_nr", "K", "Kort_nr", "3", "Ireng_pav", "Kamera", "Matm_dug", "600x800");
            MyCommands.AppFunctions.Create3x09File();

            string n = Environment.NewLine;
            // Cards are separated by one blank line, and the file has no newline at its end.
            Assert.Equal(
                "Žymėjimas: S_12" + n + "Pavadinimas: Šulinys" + n + "Medžiaga: g/b" + n + "Ilgis: " + n + "Plotis: " + n + "Gylis: 2.30" + n
                + "Skersmuo: 1000.00" + n + "Kiekis: 1" + n + "KoordinateX: 6100200.00" + n + "KoordinateY: 500100.00" + n + n
                + "Žymėjimas: K_3" + n + "Pavadinimas: Kamera" + n + "Medžiaga: " + n + "Ilgis: 600" + n + "Plotis: 800" + n + "Gylis: " + n
                + "Skersmuo: " + n + "Kiekis: 1" + n + "KoordinateX: 6100400.00" + n + "KoordinateY: 500300.00",
                File.ReadAllText(file));
        }

        [Fact]
        public void PointImport_DrawsEachPointWithItsNumberAndHeight()
        {
            string file = Path.Combine(folder, "taskai.txt");
            // The rows cover a header, space-separated values, semicolons with decimal commas, a
            // blank line, and commas with decimal points.
            File.WriteAllLines(file, new[]
            {
                "Nr X Y H",
                "1 6100000.00 500000.00 120.35",
                "2;6100010,50;500020,25;121,4",
                "",
                "3,6100020.00,500040.00,119.80"
            });
            // The file path is the answer to the command's file prompt.
            Plugin.Start(file);
            ScriptInput.Output = output;

            MyCommands.AppFunctions.PointImport();

            Entity[] drawn = Plugin.ModelSpace();
            // The file's X column becomes the point's Y, its Y column becomes the point's X, and H
            // becomes Z; for example, row 1 gives (500000, 6100000, 120.35).
            Assert.Equal(new[] { new Point3d(500000, 6100000, 120.35), new Point3d(500020.25, 6100010.5, 121.4), new Point3d(500040, 6100020, 119.8) },
                drawn.OfType<DBPoint>().Select(p => p.Position));
            DBText[] texts = drawn.OfType<DBText>().ToArray();
            // Height texts keep the row's own spelling, so "121,4" is not changed to a decimal
            // point.
            Assert.Equal(new[] { "1", "120.35", "2", "121,4", "3", "119.80" }, texts.Select(t => t.TextString));
            Assert.Equal(new Point3d(500001, 6100001, 120.35), texts[0].Position);
            // The number text sits at point +1,+1 and the height text at +1,−3, both at the
            // point's height.
            Assert.Equal(new Point3d(500001, 6099997, 120.35), texts[1].Position);
            // Three points loaded, and one line reported as skipped.
            Assert.Contains("Įkelta taškų: 3, praleista eilučių: 1.", output.ToString());
        }
    }
}
