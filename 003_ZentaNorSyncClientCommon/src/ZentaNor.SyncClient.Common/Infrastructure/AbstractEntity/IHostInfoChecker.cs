/*
 * Declares one check of whether a HostInfo describes a production host.
 */
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IHostInfoChecker
    {
        bool IsProductionHost(HostInfo hostInfo);
    }
}
