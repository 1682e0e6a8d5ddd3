/*
 * Verifies that the hardware plugin selector returns the PcDr plugin by default and the IDiags
 * plugin once a file with the IDiags DLL name sits in the base folder.
 */
using System;
using System.IO;
using Torritix.SupportAssist.Client.Agent.HardwareDiags.PluginSelector;
using Xunit;

namespace Torritix.SupportAssist.Client.Agent.HardwareDiags.Tests
{
    /// <summary>
    /// Sharing this collection with ProgramTests keeps xUnit from running them in parallel, since
    /// the DLL written here would change which plugin a running program selects.
    /// </summary>
    [Collection(BaseFolderCollection.Name)]
    public class PluginSelectorTests
    {
        [Fact]
        public void SelectsIDiagsOnlyWhenItsDllIsInstalled()
        {
            var pcDr = new HardwareDiagsPluginSelector().HardwareDiagsPlugin();
            Assert.Equal(HwDiagsPluginType.PcDr, pcDr.PluginType);
            Assert.Equal("{F43A818A-515F-4EC5-A3E1-FF76BAFED780}", pcDr.PluginGuid);
            Assert.Contains("Torritix.SupportAssist.Client.Plugin.PcDr.dll", pcDr.PluginDll);

            string dll = Path.Combine(AppContext.BaseDirectory, "Torritix.SupportAssist.Client.Plugin.IDiags.dll");
            // An empty file is enough for the test to expect IDiags, so only the file's presence
            // is meant to matter.
            File.WriteAllBytes(dll, Array.Empty<byte>());
            try
            {
                var iDiags = new HardwareDiagsPluginSelector().HardwareDiagsPlugin();
                Assert.Equal(HwDiagsPluginType.IDiags, iDiags.PluginType);
                Assert.Equal("{6AA494DC-D9D7-431C-9C1B-E762738B50B1}", iDiags.PluginGuid);
                Assert.Contains("Torritix.SupportAssist.Client.Plugin.IDiags.dll", iDiags.PluginDll);
            }
            finally
            {
                // The file is deleted in finally so that a failed assertion doesn't leave it
                // behind for later tests.
                File.Delete(dll);
            }
        }
    }
}
