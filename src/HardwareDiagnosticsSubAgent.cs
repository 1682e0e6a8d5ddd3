using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.SupportAssist.Client.Agent.HardwareDiags.PluginSelector;
using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.ServiceRegistry;
using Torritix.UnifiedAgent.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;

namespace Torritix.SupportAssist.Client.Agent.HardwareDiags
{
    [SupportedOSPlatform("windows")]
    public class HardwareDiagnosticsSubAgent : IHardwareDiagnosticsSubAgent
    {
        private static ILogger Logger = LogManager.GetLogger(typeof(HardwareDiagnosticsSubAgent));
        private Torritix.Client.Framework.Agent.Agent _agent;
        private AutoResetEvent _hwDiagsAgentAutoResetEvent = new AutoResetEvent(false);
        private readonly object _hwDiagsAgentAutoResetEventLock = new object();

        public bool IsAgentStarted { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public HardwareDiagnosticsSubAgent()
        {
            IUnifiedAgentConfig unifiedAgentConfig = GetHardwareDiagsSubAgentConfig();
            _agent = new Torritix.Client.Framework.Agent.Agent(unifiedAgentConfig);
            // The "DisposeHardwareAgent" event from the agent ends the wait in StartAgent, the
            // same as SignalAgentToCloseAsync.
            _agent.RegisterForEvent("DisposeHardwareAgent", DisposeHardwareDiagsAgent);
        }

        /// <summary>
        /// Starts the Hardware Diagnostics Agent and waits for the signal to close it
        /// </summary>
        public void StartAgent()
        {
            _agent.StartThread();

            // Busy-waits with Thread.Yield until the agent thread reports started; the null check
            // ends the loop if a dispose path clears _agent meanwhile.
            while (_agent?.IsStarted == false)
            {
                Thread.Yield();
            }
            // Set before blocking, so callers see true for the whole time StartAgent is waiting.
            IsAgentStarted = true;

            if (_agent is not null)
            {
                // Blocks the calling thread until the close signal arrives; StartAgent returns
                // only after shutdown.
                WaitForSignal();
            }
        }

        /// <summary>
        /// Waits for the signal to close the hardware diags agent
        /// </summary>
        private void WaitForSignal()
        {
            Logger.Info("SupportAssist hardware diagnostics sub agent started, waiting for signal to exit");
            // Waits with no timeout, so only Set from SignalAgentToCloseAsync or the dispose event
            // releases it.
            var signalStatus = _hwDiagsAgentAutoResetEvent.WaitOne();
            Logger.Info($"Exiting hardware diagnostics sub agent. signal staus:{signalStatus}");
            // The event is disposed and nulled under the lock, so a Set already under way finishes
            // first and later Set calls are skipped by their null checks.
            lock (_hwDiagsAgentAutoResetEventLock)
            {
                _hwDiagsAgentAutoResetEvent.Dispose();
                _hwDiagsAgentAutoResetEvent = null;
            }
            // Taken and nulled in one step, so only one of this and DisposeAgent stops the agent.
            var agent = Interlocked.Exchange(ref _agent, null);
            if (agent is not null)
            {
                // Stop before Dispose so the agent thread ends before its resources are released.
                agent.StopThread();
                agent.Dispose();
            }
            IsAgentStarted = false;
        }

        /// <summary>
        /// Signals the agent to close
        /// </summary>
        public Task SignalAgentToCloseAsync()
        {
            // Sets the event on a pool thread; the returned task completes after the Set, not
            // after the agent has stopped.
            return Task.Run(() =>
            {
                lock (_hwDiagsAgentAutoResetEventLock)
                {
                    if (_hwDiagsAgentAutoResetEvent is not null)
                    {
                        _hwDiagsAgentAutoResetEvent.Set();
                    }
                }
            });
        }

        /// <summary>
        /// Signals the agent to close and disposes it
        /// </summary>
        public void DisposeAgent()
        {
            // Not awaited, so the stop and dispose below can run before the waiting thread wakes;
            // WaitForSignal then finds _agent null and skips its own stop.
            this.SignalAgentToCloseAsync();
            var agent = Interlocked.Exchange(ref _agent, null);
            agent?.StopThread();
            agent?.Dispose();
        }

        /// <summary>
        /// Creates the unified agent config with the required values
        /// </summary>
        private static IUnifiedAgentConfig GetHardwareDiagsSubAgentConfig()
        {
            var plugin = new HardwareDiagsPluginSelector().HardwareDiagsPlugin();
            // Only the selected plugin's GUID is published.
            List<Guid> guids = new() { new Guid(plugin.PluginGuid) };

            Logger.Info($"Selected hardware plugin : {plugin.PluginType}");
            Assembly assembly = Assembly.GetExecutingAssembly();

            // The list holds two accepted signing certificate hashes; a plugin signed by any other
            // certificate is expected to be refused by the agent.
            byte[] hashDevelopment = PluginsInformation.CertificateHash[0];
            byte[] hashProduction = { 40, 170, 122, 224, 229, 60, 249, 82, 114, 100, 210, 119, 194, 29, 243, 111, 127, 110, 238, 238 };
            byte[][] hashes = { hashDevelopment, hashProduction };

            UnifiedAgentConfig unifiedAgentConfig = new(new Guid(plugin.AgentGuid), new Guid(plugin.UserProcessMutexGuid));
            unifiedAgentConfig.ProductName = plugin.AgentName;
            // Reports the file version of this executable, read from its path on disk.
            unifiedAgentConfig.ProductVersion = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
            unifiedAgentConfig.ServiceName = plugin.AgentName;
            unifiedAgentConfig.PluginWildcards = plugin.PluginDll;

            // Lets the agent run without elevation.
            unifiedAgentConfig.AllowUnelevatedExecution = true;
            unifiedAgentConfig.PluginsToPublish = guids;
            unifiedAgentConfig.LogPrefixName = "HardwareDiagnostics";
            unifiedAgentConfig.ValidCertificateHashes = hashes;

            return unifiedAgentConfig;
        }

        /// <summary>
        /// Handler for the dispose event; signals the agent to close
        /// </summary>
        /// <param name="sender">object invokes event</param>
        /// <param name="e">Arguments to EventManager function calls</param>
        private void DisposeHardwareDiagsAgent(object sender, EventManagerArgs e)
        {
            Logger.Info("Hardware diagnostics agent disposed");
            // Sets the event on another thread so the event callback returns without waiting on
            // the shutdown.
            Task.Run(() =>
            {
                lock (_hwDiagsAgentAutoResetEventLock)
                {
                    if (_hwDiagsAgentAutoResetEvent is not null)
                    {
                        _hwDiagsAgentAutoResetEvent.Set();
                    }
                }
            });
        }
    }
}
