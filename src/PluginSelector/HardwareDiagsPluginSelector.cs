using Torritix.SupportAssist.Client.Utilities;

namespace Torritix.SupportAssist.Client.Agent.HardwareDiags.PluginSelector
{
    /// <summary>
    /// Plugin type enum that selects the plugin to be used
    /// </summary>
    public enum HwDiagsPluginType
    {
        IDiags = 1,
        PcDr = 2
    }

    /// <summary>
    /// Interface to check which plugin should be used
    /// </summary>
    public interface IHardwareDiagsPluginSelector
    {
        HardwarePluginInfo HardwareDiagsPlugin();
    }

    /// <summary>
    /// Class that has function to return the current plugin to be enabled.
    /// If the diagnostic plugin is installed, then IDiag plugin will be returned, else PCDR plugin will be used.
    /// </summary>
    public class HardwareDiagsPluginSelector : IHardwareDiagsPluginSelector
    {
        /// <summary>
        /// PcDr is the default; the constructor switches to IDiags only when DiagnosticUtility
        /// reports it is enabled.
        /// </summary>
        private HwDiagsPluginType SelectedPlugin { get; set; } = HwDiagsPluginType.PcDr;

        public HardwareDiagsPluginSelector()
        {
            // Checked once at construction; later changes in that state are not seen by this
            // instance.
            if (DiagnosticUtility.IsIdiagEnabled())
            {
                SelectedPlugin = HwDiagsPluginType.IDiags;
            }
        }

        /// <summary>
        /// Returns a new Hardware Diagnostics Plugin based on the torritix system conditions.
        /// </summary>
        /// <returns>HardwarePluginInfo</returns>
        public HardwarePluginInfo HardwareDiagsPlugin()
        {
            // Any value other than PcDr, including an undefined one, selects the IDiags plugin.
            return SelectedPlugin switch
            {
                HwDiagsPluginType.PcDr =>
                    new HardwarePluginInfo
                    {
                        PluginType = SelectedPlugin,
                        PluginDll = new[] { "Torritix.SupportAssist.Client.Plugin.PcDr.dll", "Torritix.Client.Framework.Plugin.*dll" },
                        PluginGuid = "{F43A818A-515F-4EC5-A3E1-FF76BAFED780}",
                        AgentName = "SupportAssistHardwareDiagnosticsSubAgent",
                        AgentGuid = "{58821586-DA81-4804-8E72-F31E88AC311E}",
                        UserProcessMutexGuid = "{a79debe1-fafc-41b6-a162-afd763538c0e}"
                    },
                _ =>
                    new HardwarePluginInfo
                    {
                        PluginType = SelectedPlugin,
                        PluginDll = new[] { "Torritix.Client.Framework.Plugin.*dll", "Torritix.UnifiedAgent.*.dll", "Torritix.SaSdk.ShimLayer.dll", "Torritix.TechHub.Instrumentation.Sdk.dll", "Torritix.TechHub.Diagnostics.Sdk.dll", "Torritix.SupportAssist.Client.Plugin.IDiags.dll" },
                        PluginGuid = "{6AA494DC-D9D7-431C-9C1B-E762738B50B1}",
                        AgentName = "SupportAssistHardwareDiagnosticsSubAgent",
                        AgentGuid = "{58821586-DA81-4804-8E72-F31E88AC311E}",
                        UserProcessMutexGuid = "{a79debe1-fafc-41b6-a162-afd763538c0e}"
                    },
            };
        }
    }

    /// <summary>
    /// Plain data holder; GUID properties are strings parsed by new Guid, so a malformed value
    /// throws when the config is built.
    /// </summary>
    public class HardwarePluginInfo
    {
        /// <summary>
        /// Hardware diagnostics plugin type
        /// </summary>
        public HwDiagsPluginType PluginType { get; set; }

        /// <summary>
        /// Hardware diagnostics plugin name
        /// </summary>
        public string[] PluginDll { get; set; }

        /// <summary>
        /// Hardware diagnostics plugin GUID
        /// </summary>
        public string PluginGuid { get; set; }

        /// <summary>
        /// Hardware diagnostics plugin agent name
        /// </summary>
        public string AgentName { get; set; }

        /// <summary>
        /// Hardware diagnostics plugin agent GUID
        /// </summary>
        public string AgentGuid { get; set; }

        /// <summary>
        /// User process mutex GUID
        /// </summary>
        public string UserProcessMutexGuid { get; set; }
    }
}
