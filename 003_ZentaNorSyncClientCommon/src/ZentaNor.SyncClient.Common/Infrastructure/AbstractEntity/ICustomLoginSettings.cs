/*
 * Extends ILoginSettings with a read-write flag for opening the browser automatically.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICustomLoginSettings : ILoginSettings
    {
        bool OpenBrowserAutomatically { get; set; }
    }
}
