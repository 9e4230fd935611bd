/*
 * Contract for persisting container operations by user and id, including an add-to-synchronization
 * flag, with checks for whether any exist. Unlike the other adapters here, its members take no
 * storage argument.
 */
namespace ZentaNor.SyncClient.Common.DAL
{
    using System.Collections.Generic;
    using Models;

    public interface ISyncContainerOperationsAdapter
    {
        IEnumerable<SyncContainerOperation> GetUserSyncContainerOperations(string userId);
        
        SyncContainerOperation GetSyncContainerOperationById(string syncContainerOperationId, string userId);
        
        void SaveContainerOperation(SyncContainerOperation containerOperation);
        
        void DeleteContainerOperation(SyncContainerOperation containerOperation);
        
        void DeleteContainerOperation(string containerOperationId, string userId, bool isAddToSynchronization);
        
        void SetAddToSynchronization(string containerOperationId, string userId, bool addToSynchronization);
        
        void DeleteUserSyncContainerOperations(string userId);
        
        void DeleteSyncContainerOperations(IEnumerable<SyncContainerOperation> syncContainerOperations);
        
        bool CheckIfAnyContainerOperationExist(string userId);
        
        bool CheckIfAnyUnsyncContainerOperationExist(string userId);
    }
}
