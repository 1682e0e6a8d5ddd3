// Stand-in for the maker's agent framework, the host that carries the service's commands to the
// sub agent. Each line on standard input names an event; its registered handlers are called.
using System;
using System.Collections.Generic;
using System.Threading;
using Torritix.Client.Framework.Common;
using Torritix.UnifiedAgent.Common;

namespace Torritix.Client.Framework.Agent
{
    public class Agent : IDisposable
    {
        private readonly IUnifiedAgentConfig _config;
        private readonly Dictionary<string, List<EventHandler<EventManagerArgs>>> _handlers = new();
        private volatile bool _stopped;
        private volatile bool _isStarted;

        public Agent(IUnifiedAgentConfig config)
        {
            _config = config;
        }

        public bool IsStarted => _isStarted;

        public void RegisterForEvent(string eventName, EventHandler<EventManagerArgs> handler)
        {
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(eventName, out var list))
                {
                    _handlers[eventName] = list = new List<EventHandler<EventManagerArgs>>();
                }
                list.Add(handler);
            }
        }

        public void StartThread()
        {
            new Thread(Run) { IsBackground = true, Name = "Agent" }.Start();
        }

        private void Run()
        {
            _isStarted = true;
            Console.WriteLine($"[{_config.LogPrefixName}] agent {_config.ServiceName} {_config.ProductVersion} publishing {string.Join(", ", _config.PluginsToPublish)} from {string.Join(", ", _config.PluginWildcards)}");
            string line;
            while (!_stopped && (line = Console.In.ReadLine()) is not null)
            {
                EventHandler<EventManagerArgs>[] handlers;
                lock (_handlers)
                {
                    if (_stopped || !_handlers.TryGetValue(line.Trim(), out var list))
                    {
                        continue;
                    }
                    handlers = list.ToArray();
                }
                foreach (var handler in handlers)
                {
                    handler(this, new EventManagerArgs());
                }
            }
        }

        public void StopThread()
        {
            _stopped = true;
            _isStarted = false;
        }

        public void Dispose()
        {
            StopThread();
        }
    }
}
