/*
 * Declares the mapping of a container envelope id to its NdSyncContainerType, and a check of
 * whether that id is a repository.
 */
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IEnvelopeIdToNdSyncContainerTypeConverter
    {
        NdSyncContainerType GetNdSyncContainerType(string containerEnvelopeId);

        bool IsRepository(string containerEnvelopeId);
    }
}
