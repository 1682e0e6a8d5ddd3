using System;
using System.IO;

namespace Torritix.SupportAssist.Client.Utilities
{
    public static class DiagnosticUtility
    {
        private const string IDiagsPluginDll = "Torritix.SupportAssist.Client.Plugin.IDiags.dll";

        /// <summary>
        /// True when the IDiags diagnostics plugin is installed beside this program.
        /// </summary>
        public static bool IsIdiagEnabled() => File.Exists(Path.Combine(AppContext.BaseDirectory, IDiagsPluginDll));
    }
}
