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
    }
}
