/*
 * Compares what the server and the local sync storage each treat as synchronized, and turns the
 * differences into ChangeCommand objects for the caller to apply.
 * VerifyContainerSynchronizedDocuments compares one container's document ids in both directions:
 * documents only the server lists become "NEW" commands, and documents only the client has are
 * added to the server's container sync list. VerifySynchronizedContainers yields "UNSYNCED"
 * commands for local synchronized containers the server no longer covers.
 * VerifyRepositoriesStatuses maps server repository statuses to "UNLINKED" or "PURGE" commands,
 * and CheckIfRepositoriesStatusesShouldBeVerified tells the caller when that check is worth
 * running.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Core.Objects;
    using System.Linq;
    using System.Threading;
    using AbstractEntity;
    using Common.Helpers;
    using DAL;
    using DAL.DbSetExtensions;
    using Client.Common.Contracts.Interfaces;
    using DAL.Models;
    using NDSyncStorageSynchronizer.Interfaces;
    using NDSyncStorageSynchronizer.Model;
    using Rest.Contracts.Models;
    using Rest.Contracts.Models.V1;

    public class SynchronizedContentVerifier : ISynchronizedContentVerifier
    {
        private readonly INdSyncClient              ndSyncClient;
        private readonly INdSyncStorageProvider     ndSyncStorageProvider;
        private readonly IUserAdapter               userAdapter;
        private readonly IExceptionLogger           exceptionLogger;
        private readonly IActionLogger              actionLogger;
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;
        /// <summary>
        /// Only server statuses listed here produce commands, and each one needs a case in
        /// GetChangeCommandTypeForRepositoryStatus, which otherwise throws ArgumentException while
        /// the command list is built.
        /// </summary>
        private readonly string[]                   handledRepositoriesStatuses                            = {"unlinked", "purged"};
        /// <summary>
        /// Receiving any of these command types makes CheckIfRepositoriesStatusesShouldBeVerified
        /// return true; they are the same types GetChangeCommandTypeForRepositoryStatus produces.
        /// </summary>
        private readonly string[]                   changeCommandTypesAfterWhichCheckRepositoryStatus      = {"PURGE", "UNLINKED"};


        public SynchronizedContentVerifier(
            INdSyncClient              ndSyncClient,
            INdSyncStorageProvider     ndSyncStorageProvider,
            IUserAdapter               userAdapter,
            IExceptionLogger           exceptionLogger,
            IActionLogger              actionLogger,
            ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
        {
            this.ndSyncClient                           = ndSyncClient;
            this.ndSyncStorageProvider                  = ndSyncStorageProvider;
            this.userAdapter                            = userAdapter;
            this.exceptionLogger                        = exceptionLogger;
            this.actionLogger                           = actionLogger;
            this.synchronizationFactory                 = synchronizationFactory;
        }


        /// <summary>
        /// Any exception outside the per-document and sync-list handlers is logged and yields an
        /// empty sequence, which discards commands already built.
        /// </summary>
        public IEnumerable<ChangeCommand> VerifyContainerSynchronizedDocuments(string containerId, string userId,
            IEnumerable<ChangeCommand> receivedContainerChangeCommands, INdSyncStorage ndSyncStorage, CancellationToken cancellationToken)
        {
            try
            {
                var serverSynchronizedContainerContents = ndSyncClient.GetContainerSynchronizedDocuments(containerId)
                    .ToResultOrException();

                // Only synchronized, non-container children of the container count, and they are
                // compared with the server list by EnvelopeId.
                var clientSynchronizedContainerContents = ndSyncStorage.SyncItems.GetChildren(containerId, userId)
                    .Where(syncItem => syncItem.IsSynchronized && !syncItem.IsContainer)
                    .Select(documentSyncItem=>documentSyncItem.EnvelopeId).ToArray();

                var addedDocumentsFromChangeList    = this.GetAddedDocumentsFromChangeList(receivedContainerChangeCommands);
                // Example: server {A,B,C}, client {A}, and a received change command already adds
                // C, so only B is downloaded. Except is deferred, so the sets are evaluated as the
                // loop below enumerates them.
                var documentsToDownload             = serverSynchronizedContainerContents.Except(clientSynchronizedContainerContents)
                    .Except(addedDocumentsFromChangeList).WithCancellation(cancellationToken);

                var changeCommands = new List<ChangeCommand>();
                foreach (var documentId in documentsToDownload)
                {
                    // A failure for one document is logged and skipped, so the remaining documents
                    // still get commands.
                    try
                    {
                        var commandType     = "NEW";
                        var documentInfo    = ndSyncClient.GetDocumentInfo(documentId, false).ToResultOrException();
                        var changeCommand   = new ChangeCommand(documentInfo, commandType)
                                                    { UserId = userId, ParentContainerId = containerId, IsContainer = false };
                        changeCommands.Add(changeCommand);
                    }
                    catch (Exception ex)
                    {
                        this.exceptionLogger.Log(ex);
                    }
                }

                var deletedDocumentsFromChangeList = this.GetDeletedDocumentsFromChangeList(receivedContainerChangeCommands);

                // Example: client {A,D,E}, server {A}, and a received non-container DELETE for E,
                // so only D is registered with the server.
                var documentsToAddToContainerSyncList = clientSynchronizedContainerContents.Except(serverSynchronizedContainerContents)
                    .Except(deletedDocumentsFromChangeList).ToArray();
                // Stays empty when nothing is sent or the call fails, so the summary log reports
                // no additions.
                var documentsAddedToContainerState = new string[] {};
                if (documentsToAddToContainerSyncList.Any())
                {
                    try
                    {
                        var alterSyncListResult = ndSyncClient.CallRestSafely(client=>client.AddDocumentsToContainerSyncList(containerId, documentsToAddToContainerSyncList)).Result;
                        // A null result from the safe call is treated as no documents added.
                        documentsAddedToContainerState = alterSyncListResult?.AddedDocumentsIds ?? new string[]{};
                    }
                    catch (Exception ex)
                    {
                        this.exceptionLogger.Log(ex);
                    }
                }

                LogSummaryMessageIfNeeded(containerId, changeCommands, documentsAddedToContainerState);

                return changeCommands;
            }
            catch (Exception ex)
            {
                this.exceptionLogger.Log(ex);
                return Enumerable.Empty<ChangeCommand>();
            }
        }

        /// <summary>
        /// Any command whose type is in ConstantValues.DocumentChangeCommandTypes counts, with no
        /// container filter, so those items are never downloaded a second time by the verifier.
        /// </summary>
        private IEnumerable<string> GetAddedDocumentsFromChangeList(IEnumerable<ChangeCommand> changeCommands)
        {
            return changeCommands.Where(changeCommand=>ConstantValues.DocumentChangeCommandTypes.Contains(changeCommand.Command))
                .Select(changeCommand=>changeCommand.ItemId);
        }

        private IEnumerable<string> GetDeletedDocumentsFromChangeList(IEnumerable<ChangeCommand> changeCommands)
        {
            // Only non-container DELETE commands count; their items are not pushed back to the
            // server's sync list.
            return changeCommands.Where(changeCommand=>changeCommand.Command == "DELETE" && !changeCommand.IsContainer)
                .Select(changeCommand=>changeCommand.ItemId);
        }

        private void LogSummaryMessageIfNeeded(string containerId, List<ChangeCommand> documentsToDownload, string[] documentsAddedToContainerState)
        {
            // Nothing is logged when no download was queued and the server accepted no additions.
            if (!documentsToDownload.Any() && !documentsAddedToContainerState.Any())
            {
                return;
            }

            // The format receives the container id and two space-separated id lists: documents to
            // download, then documents the server added to its sync list.
            actionLogger.Log(String.Format(ActionTextHelper.ContainerStateSummaryFormat, containerId,
                String.Join(" ", documentsToDownload.Select(i => i.ItemId)),
                String.Join(" ", documentsAddedToContainerState)));
        }

        public IEnumerable<ChangeCommand> VerifySynchronizedContainers(string userId, INdSyncStorage ndSyncStorage)
        {
            var serverSynchronizedContainersEnvelopeIds = ndSyncClient.GetSynchronizedContainers();
            // A null server list ends the check with no commands, so a failed lookup never unsyncs
            // every local container.
            if (serverSynchronizedContainersEnvelopeIds == null)
            {
                return Enumerable.Empty<ChangeCommand>();
            }

              
            // RefreshMode.StoreWins is the Entity Framework mode in which stored values overwrite
            // in-context values on refresh, so the list reflects the database.
            var function = new SynchronizationFunctionModel<List<SyncItem>>().InitModel(
                ndSyncStorage,
                typeof(SyncItem),
                () => ndSyncStorage.SyncItems.GetSynchronizedContainers(userId).ToList(),
                RefreshMode.StoreWins
            );

            var containersCurrent = synchronizationFactory.CreateSynchronizationFunction(function)
                                                            .GetFunction();
            
            // Collects the containers to keep: local containers whose EnvelopeId the server lists,
            // plus container children of each server-listed envelope. Example: server [R], local
            // {R,F,G}, F a child container of R, so G alone is left for the step below.
            var unknownContainers = containersCurrent.Where(c => serverSynchronizedContainersEnvelopeIds.Contains(c.EnvelopeId)).ToList().Union(
                                        serverSynchronizedContainersEnvelopeIds.SelectMany(envId => ndSyncStorage.SyncItems.GetChildItems(envId, userId)))
                                        .Where(c => c.IsContainer);

            // Every local synchronized container not in that set gets an "UNSYNCED" command with
            // SyncMod 0.
            return containersCurrent.Except(unknownContainers).Select(containerSyncItem => 
                new ChangeCommand(containerSyncItem, "UNSYNCED")
                    { SyncMod = 0 }
            ).ToList();

        }

        /// <summary>
        /// With no local repositories the server is not called at all.
        /// </summary>
        public IEnumerable<ChangeCommand> VerifyRepositoriesStatuses()
        {
            var repositoriesFromStorage                 = GetRepositoriesFromStorage();
            
            if (!repositoriesFromStorage.Any())
            {
                return Enumerable.Empty<ChangeCommand>();
            }

            var repositoriesStatuses                    = ndSyncClient.CallRestSafely(client=>client.GetRepositoriesStatus());
            // A failed status request yields no commands rather than an exception.
            if (!repositoriesStatuses.HasResult)
            {
                return Enumerable.Empty<ChangeCommand>();
            }

            // The inner join drops repositories the server response does not mention, and server
            // entries with no local match.
            return repositoriesStatuses.Result
                .Join(repositoriesFromStorage, repositoryStatus => repositoryStatus.RepositoryId, localRepository => localRepository.EnvelopeId,
                    ((repositoryStatus, localRepository) => new
                    {
                        Repository = localRepository,
                        Status = repositoryStatus.Status
                    }))
                .Where(repoWithStatus=>handledRepositoriesStatuses.Contains(repoWithStatus.Status))
                .Select(repoWithStatus=>new ChangeCommand
                {
                    UserId = repoWithStatus.Repository.UserId,
                    Command = this.GetChangeCommandTypeForRepositoryStatus(repoWithStatus.Status),
                    ItemId = repoWithStatus.Repository.EnvelopeId,
                    Name = repoWithStatus.Repository.LocalName,
                }).ToList();
        }
        
        public bool CheckIfRepositoriesStatusesShouldBeVerified(IEnumerable<ChangeCommand> receivedChangeCommands)
        {
            // A null list means there is nothing to react to, so verification is skipped.
            if (receivedChangeCommands == null)
            {
                return false;
            }

            return receivedChangeCommands.Any(c => this.changeCommandTypesAfterWhichCheckRepositoryStatus.Contains(c.Command));
        }

        private ICollection<NdContainer> GetRepositoriesFromStorage()
        {
            try
            {
                // With no logged-in user id the result is empty and nothing is queried.
                var userId = userAdapter.GetLoggedInUserId();
                if (string.IsNullOrWhiteSpace(userId))
                {
                    return new List<NdContainer>();
                }

                using (var ndSyncStorage = this.ndSyncStorageProvider.GetNdSyncStorage())
                {
                    // ToList runs the query before the using block disposes the storage it reads
                    // from.
                    return ndSyncStorage.NdContainers.GetRepositories(userId).ToList();
                }
            }
            catch (Exception ex)
            {
                this.exceptionLogger.Log(ex);
                return new List<NdContainer>();
            }
        }

        private string GetChangeCommandTypeForRepositoryStatus(string repositoryStatus)
        {
            switch (repositoryStatus)
            {
                case "unlinked":
                    return "UNLINKED";
                case "purged":
                    return "PURGE";
                default:
                    // Unreachable for statuses filtered by handledRepositoriesStatuses; any other
                    // value ends up here.
                    throw new ArgumentException("Specified value of repositoryStatus variable has no related change command type.");
            }
        }
    }
}
