/*
 * Adds one read-write flag for showing unsynced local content to the base settings contract.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IShowUnsyncedLocalContentSettings : IBaseSettings
    {
        bool ShowUnsyncedLocalContentEnabled { get; set; }
    }
}
