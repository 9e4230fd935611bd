/*
 * Adds one read-write WasLaunched flag to the base settings contract.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IWasLaunchedSettings : IBaseSettings
    {
        bool WasLaunched { get; set; }
    }
}
