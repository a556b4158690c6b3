using System.IO;
using Xunit;

namespace SkaiTopas.Tests
{
    public class DataSetTests
    {
        [Fact]
        public void ShippedCodes_HaveTheTemplateBlocksTagsAsProperties()
        {
            Plugin.Start();
            SkaiTopasDataSet.TIO_Row row = MyCommands.DataSet.TIO.FindByKodas("3355");

            Assert.NotNull(row);
            Assert.Contains("Imones_nr", row.SavybiuSarasas);
            Assert.Null(MyCommands.DataSet.TIO.FindByKodas("9999"));
        }

        [Fact]
        public void MissingDataFiles_LeaveTheTablesEmpty()
        {
            Plugin.Start();
            string assemblyPath = MyCommands.MyAssemblyPath;
            string empty = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(empty);
            try
            {
                MyCommands.MyAssemblyPath = empty;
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
