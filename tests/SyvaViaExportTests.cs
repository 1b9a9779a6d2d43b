using DalleRex.PlugIn;
using Xunit;

namespace DalleRex.DalriVik.Tests
{
    /// <summary>
    /// The plug-in's jobs, run as the host runs them.
    /// </summary>
    public class SyvaViaExportTests
    {
        [Fact]
        public void FormatNamesComeFromTheResources()
        {
            IPlugInFileFormat objFormat = new SyvaViaExport();
            Assert.Equal("SyvaVia", objFormat.DisplayName);
            Assert.Equal("SyvaVia files (*.sli, *.sla)", objFormat.FileTypeDescription);
        }
    }
}
