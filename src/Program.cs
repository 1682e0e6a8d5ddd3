using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.Utilities;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Torritix.SupportAssist.Client.Agent.HardwareDiags
{
    [SupportedOSPlatform("windows")]
    public static class Program
    {
        private static ILogger Logger = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// Driver main of this sub agent
        /// </summary>
        /// <param name="args">command-line arguments</param>
        private static void Main(string[] args)
        {
            // Only the first instance, keyed by this assembly's GUID attribute, runs; a second
            // launch exits without doing anything.
            if (SystemUtility.IsFirstInstance(Assembly.GetExecutingAssembly().GetCustomAttribute<GuidAttribute>().Value))
            {
                InitializeAgent();
                // Blocks until the agent is told to close; the mutex is released only afterwards.
                StartAgentService();
                // Also reached after StartAgentService catches an exception, so the mutex is freed
                // on a caught failure too.
                SystemUtility.ReleaseMutex();
            }
        }

        private static IHardwareDiagnosticsSubAgent _hardwareDiagsAgent = null;

        /// <summary>
        /// Method to initialize the child process's agent
        /// </summary>
        private static void InitializeAgent()
        {
            // Guard keeps a single agent per process if called twice.
            if (_hardwareDiagsAgent is null)
            {
                _hardwareDiagsAgent = new HardwareDiagnosticsSubAgent();
            }
        }

        /// <summary>
        /// Method to start the child process's agent
        /// </summary>
        private static void StartAgentService()
        {
            try
            {
                // Subscribed before StartAgent so unhandled exceptions on other threads still stop
                // and dispose the agent.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                _hardwareDiagsAgent.StartAgent();
            }
            catch (Exception exception)
            {
                // Only the message is logged; the process then falls through to releasing the
                // mutex and exits.
                Logger.Error($"Error occured while running Hardware Diagnostics Sub Agent process. {exception.Message}");
            }
        }

        /// <summary>
        /// Event handler for unhandled exceptions.
        /// Disposes the SupportAssist client agent on an unhandled exception.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Null after a previous unhandled exception already disposed the agent, so a second
            // one only logs.
            if (_hardwareDiagsAgent is not null)
            {
                _hardwareDiagsAgent.DisposeAgent();
            }
            _hardwareDiagsAgent = null;
            Logger.Error("HardwareDiagnostics sub agent exited");
        }
    }
}
