/*
 * Checks the tables that SkaiTopasDataSet loads from the data files beside the plug-in. A shipped
 * code's row lists the tag names of its template block as properties, and an unknown code gives
 * null. The height-point, pipeline and card codes carry the flags and properties their jobs rely
 * on. With the assembly path pointed at an empty folder, TIO stays null while GMExportRules is
 * still made.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace SkaiTopas.Tests
{
    public class DataSetTests
    {
        [Fact]
        public void ShippedCodes_HaveTheTemplateBlocksTagsAsProperties()
        {
            Plugin.Start();
            // FindByKodas looks the row up by its code as a string, and the asserts below show it
            // gives null for a code that is not in the table.
            SkaiTopasDataSet.TIO_Row row = MyCommands.DataSet.TIO.FindByKodas("3355");

            Assert.NotNull(row);
            Assert.Contains("Imones_nr", row.SavybiuSarasas);
            Assert.Null(MyCommands.DataSet.TIO.FindByKodas("9999"));

            // The codes the jobs' own lists name: height points, pipeline lines, cards.
            Assert.True(MyCommands.DataSet.TIO.FindByKodas("2676").HasAltitude);
            Assert.Contains("Diam_isor", MyCommands.DataSet.TIO.FindByKodas("3703").Savybes.Select(s => s.Pavadinimas));
            SkaiTopasDataSet.TIO_Row card = MyCommands.DataSet.TIO.FindByKodas("3109");
            Assert.True(card.IsKortele);
            Assert.Contains("Kort_nr", card.Savybes.Select(s => s.Pavadinimas));
            Assert.Equal("Elektros tinklas", MyCommands.DataSet.KTInklai.FindByKodas("3109").Pavadinimas);
        }

        [Fact]
        public void MissingDataFiles_LeaveTheTablesEmpty()
        {
            Plugin.Start();
            // MyAssemblyPath is static and read by every later test, so it is kept here and put
            // back in finally.
            string assemblyPath = MyCommands.MyAssemblyPath;
            string empty = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(empty);
            try
            {
                MyCommands.MyAssemblyPath = empty;
                // The data set reads its files from MyAssemblyPath when it is built, so the path
                // is switched before new.
                var dataSet = new SkaiTopasDataSet();

                Assert.Null(dataSet.TIO);
                Assert.NotNull(dataSet.GMExportRules);
            }
            finally
            {
                MyCommands.MyAssemblyPath = assemblyPath;
                Directory.Delete(empty, true);
            }
        }
    }
}
