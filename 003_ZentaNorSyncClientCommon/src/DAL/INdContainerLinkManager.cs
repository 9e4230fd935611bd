/*
 * Contract for setting an NdContainer's linked status within a given storage, returning sync
 * items.
 */
namespace ZentaNor.SyncClient.Common.DAL
{
    using System.Collections.Generic;
    using Models;

    public interface INdContainerLinkManager
    {
        IEnumerable<SyncItem> ChangeLinkedStatus(NdContainer ndContainer,
            INdSyncStorage ndSyncStorage,
            bool isLinked);
    }
}
