// Stand-in for the maker's unified agent configuration: only the members the sub agent sets.
using System;
using System.Collections.Generic;

namespace Torritix.UnifiedAgent.Common
{
    public interface IUnifiedAgentConfig
    {
        Guid AgentGuid { get; }
        Guid UserProcessMutexGuid { get; }
        string ProductName { get; }
        string ProductVersion { get; }
        string ServiceName { get; }
        string LogPrefixName { get; }
        string[] PluginWildcards { get; }
        bool AllowUnelevatedExecution { get; }
        List<Guid> PluginsToPublish { get; }
        byte[][] ValidCertificateHashes { get; }
    }

    public class UnifiedAgentConfig : IUnifiedAgentConfig
    {
        public UnifiedAgentConfig(Guid agentGuid, Guid userProcessMutexGuid)
        {
            AgentGuid = agentGuid;
            UserProcessMutexGuid = userProcessMutexGuid;
        }

        public Guid AgentGuid { get; }
        public Guid UserProcessMutexGuid { get; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string ServiceName { get; set; }
        public string LogPrefixName { get; set; }
        public string[] PluginWildcards { get; set; }
        public bool AllowUnelevatedExecution { get; set; }
        public List<Guid> PluginsToPublish { get; set; }
        public byte[][] ValidCertificateHashes { get; set; }
    }
}
