/*
 * Checks that StartAgent keeps blocking once the agent reports started, then returns and leaves it
 * stopped after either SignalAgentToCloseAsync or DisposeAgent; StartAndClose holds the shared
 * sequence and takes the close step as an argument.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Torritix.SupportAssist.Client.Agent.HardwareDiags.Tests
{
    public class HardwareDiagnosticsSubAgentTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        private static void StartAndClose(Action<IHardwareDiagnosticsSubAgent> close)
        {
            IHardwareDiagnosticsSubAgent agent = new HardwareDiagnosticsSubAgent();
            var running = Task.Run(agent.StartAgent);
            Assert.True(SpinWait.SpinUntil(() => agent.IsAgentStarted, Wait), "the agent did not start");
            Assert.False(running.IsCompleted);

            close(agent);

            Assert.True(running.Wait(Wait), "StartAgent did not return");
            Assert.False(agent.IsAgentStarted);
            // In the DisposeAgent case this is a second call, so repeated disposal must not throw.
            agent.DisposeAgent();
        }

        [Fact]
        public void SignalAgentToCloseEndsStartAgent() => StartAndClose(agent => agent.SignalAgentToCloseAsync().Wait());

        [Fact]
        public void DisposeAgentEndsStartAgent() => StartAndClose(agent => agent.DisposeAgent());
    }
}
