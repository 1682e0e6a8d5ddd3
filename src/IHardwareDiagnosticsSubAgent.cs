using System.Threading.Tasks;

namespace Torritix.SupportAssist.Client.Agent.HardwareDiags
{
    public interface IHardwareDiagnosticsSubAgent
    {
        /// <summary>
        /// True between the agent thread starting and the close signal being handled.
        /// </summary>
        bool IsAgentStarted { get; set; }

        /// <summary>
        /// Starts the Hardware Diagnostics Agent and waits for the signal to close it
        /// </summary>
        void StartAgent();

        /// <summary>
        /// Signals the agent to close
        /// </summary>
        Task SignalAgentToCloseAsync();

        /// <summary>
        /// Signals the close and stops the agent at once; safe to call when the agent is already
        /// gone, since both use null checks.
        /// </summary>
        void DisposeAgent();
    }
}
