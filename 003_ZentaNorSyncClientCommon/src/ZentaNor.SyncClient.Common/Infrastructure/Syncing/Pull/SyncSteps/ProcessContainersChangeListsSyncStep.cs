/*
 * Fetches the change lists of the containers to synchronize in parallel, saves their change
 * commands and hands non-empty lists to the pull processor. Containers go from a provider into a
 * blocking collection once, and each Execute consumes what remains, so containers left after a
 * cancelled run are picked up by the next call. For each container, a failed fetch with status 400
 * triggers a check of synchronized containers, and a successful one may trigger a repository
 * status check. The first such check that yields commands saves them and cancels an internal token
 * that ends enumeration early; otherwise the list is saved, confirmed with the change list
 * provider, and extended with commands for deleting synchronized documents.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersToSynchronize;
using System.Linq;
using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Models;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps
{
    public class ProcessContainersChangeListsSyncStep : IPullSyncStep
    {
        /// <summary>
        /// Parallelism is this many times the processor count; with 4 processors, 8 containers are
        /// fetched at once.
        /// </summary>
        private const int ProcessorCountMultiplier = 2;

        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly IChangeListProvider changeListProvider;
        private readonly IChangeCommandsManager changeCommandsManager;
        private readonly ISynchronizedContentVerifier synchronizedContentVerifier;
        private readonly IActionLogger actionLogger;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Filled once and marked complete; consumed items are removed, so each container is
        /// fetched at most once per instance.
        /// </summary>
        private readonly BlockingCollection<ContainerToSynchronize> containersToSynchronize;
        private readonly int parallelThreadsMaxCount;
        /// <summary>
        /// Separate locks serialize each kind of verification among worker threads, while the two
        /// kinds may run at the same time.
        /// </summary>
        private readonly object unsyncedContainersCheckLock = new object();
        private readonly object repositoriesStatusesCheckLock = new object();

        private IContainersToSynchronizeProvider containersToSynchronizeProvider;
        /// <summary>
        /// Starts true and only ever becomes false, so one failed fetch makes this and every later
        /// Execute on the instance return false.
        /// </summary>
        private bool areAllChangeListsObtainedSuccessfully;

        public ProcessContainersChangeListsSyncStep(
            INdSyncStorageProvider ndSyncStorageProvider,
            IChangeListProvider changeListProvider,
            IChangeCommandsManager changeCommandsManager,
            ISynchronizedContentVerifier synchronizedContentVerifier,
            IExceptionLogger exceptionLogger,
            IEnvironmentHelper environmentHelper,
            IActionLogger actionLogger)
        {
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.changeListProvider = changeListProvider;
            this.changeCommandsManager = changeCommandsManager;
            this.synchronizedContentVerifier = synchronizedContentVerifier;
            this.exceptionLogger = exceptionLogger;
            this.actionLogger = actionLogger;

            parallelThreadsMaxCount = environmentHelper.GetProcessorsCount() * ProcessorCountMultiplier;
            containersToSynchronize = new BlockingCollection<ContainerToSynchronize>();
            areAllChangeListsObtainedSuccessfully = true;
        }

        public ProcessContainersChangeListsSyncStep Initialize(
            IContainersToSynchronizeProvider containersToSynchronizeProvider)
        {
            this.containersToSynchronizeProvider = containersToSynchronizeProvider;
            return this;
        }

        public bool Execute(string userId, IPullProcessor pullProcessor, CancellationToken token)
        {
            // Does nothing on every call after the first, since the collection is then marked
            // complete.
            EnsureContainersToSynchronizeArePopulated();

            using var internalCancellationTokenSource = new CancellationTokenSource();
            // Enumeration stops on either the caller's cancellation or the internal one raised
            // when a verification produced commands.
            using var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token, internalCancellationTokenSource.Token);
            var compositeCancellationToken = linkedCancellationTokenSource.Token;

            // PLINQ over the consuming enumerable fetches up to the parallel limit at once;
            // NotBuffered hands each result on as soon as it is ready.
            var containersWithChangeList =
            from container in containersToSynchronize.GetConsumingEnumerable(compositeCancellationToken).AsParallel().WithDegreeOfParallelism(parallelThreadsMaxCount).WithMergeOptions(ParallelMergeOptions.NotBuffered)
            select new { container, containerChangeListResponse = GetContainerChangeList(container) };

            // Still a parallel query, so response processing also runs on worker threads, hence
            // the locks; empty lists are dropped.
            var changeCommandsForUnsyncedContainer =
                from containerWithChangeList in containersWithChangeList
                let containerChangeList = ProcessContainerChangeListResponse(
                    containerWithChangeList.containerChangeListResponse, containerWithChangeList.container,
                    compositeCancellationToken, internalCancellationTokenSource)
                where containerChangeList.Any()
                select containerChangeList;

            // A cancellation is swallowed when the internal source was cancelled; if only the
            // caller's token was cancelled, it propagates.
            try
            {
                // Runs on the calling thread, adding each container's commands to the processor as
                // they arrive.
                foreach (var containerChangeList in changeCommandsForUnsyncedContainer)
                {
                    pullProcessor.Add(containerChangeList);
                }
            }
            catch (Exception exception) when (exception.IsCancellationException() &&
                                              internalCancellationTokenSource.IsCancellationRequested)
            {
                // optimization of verification of commands for unsynced containers is breaking enumeration
            }

            // False if any fetch on this instance ever failed, even when a verification added
            // commands.
            return areAllChangeListsObtainedSuccessfully;
        }

        private void EnsureContainersToSynchronizeArePopulated()
        {
            if (containersToSynchronize.IsAddingCompleted)
            {
                return;
            }

            foreach (var containerToSynchronize in containersToSynchronizeProvider.GetContainersToSynchronize())
            {
                containersToSynchronize.Add(containerToSynchronize);
            }

            containersToSynchronize.CompleteAdding();
        }

        private OperationResult<List<ChangeCommand>> GetContainerChangeList(ContainerToSynchronize container)
        {
            actionLogger.Log(ActionTextHelper.GettingChangeListForSpecificContainerFormat, container.EnvelopeId);
            var containerChangeListResponse = changeListProvider.GetChangeListForContainer(container);
            // A missing result becomes an empty list, so later steps can append to it and call Any
            // on it, failed responses included.
            containerChangeListResponse.Result ??= new List<ChangeCommand>();
            return containerChangeListResponse;
        }

        private List<ChangeCommand> ProcessContainerChangeListResponse(
            OperationResult<List<ChangeCommand>> containerChangeListResponse,
            ContainerToSynchronize containerToSynchronize,
            CancellationToken cancellationToken,
            CancellationTokenSource internalCancellationTokenSource)
        {
            // Only ever moves from true to false.
            areAllChangeListsObtainedSuccessfully =
                areAllChangeListsObtainedSuccessfully && containerChangeListResponse.IsSuccessful;

            try
            {
                // One storage instance per container, disposed once that container's commands are
                // handled.
                using var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage();

                if (containerChangeListResponse.IsSuccessful == false)
                {
                    ProcessNotSuccessfulContainerChangeListResult(containerChangeListResponse, containerToSynchronize,
                        ndSyncStorage, cancellationToken, internalCancellationTokenSource);
                }
                else
                {
                    ProcessSuccessfulContainerChangeListResult(containerChangeListResponse.Result,
                        containerToSynchronize, ndSyncStorage, cancellationToken, internalCancellationTokenSource);
                }
            }
            catch (Exception exception)
            {
                // A failure is logged, and the list is still returned with any commands added
                // before the failure.
                exceptionLogger.Log(exception);
            }

            return containerChangeListResponse.Result;
        }

        private void ProcessNotSuccessfulContainerChangeListResult(
            OperationResult<List<ChangeCommand>> containerChangeListResponse,
            ContainerToSynchronize containerToSynchronize,
            INdSyncStorage ndSyncStorage,
            CancellationToken cancellationToken,
            CancellationTokenSource internalCancellationTokenSource)
        {
            actionLogger.Log(
                string.Format(ActionTextHelper.FailedToGetContainerChangeListMessageFormat,
                    containerToSynchronize.EnvelopeId));

            // Only a 400 response leads to checking synchronized containers; other failures are
            // only logged.
            if (containerChangeListResponse.HttpStatusCode == 400)
            {
                CheckForCommandsWithinLock(unsyncedContainersCheckLock,
                    () => synchronizedContentVerifier.VerifySynchronizedContainers(containerToSynchronize.UserId, ndSyncStorage),
                    containerChangeListResponse.Result, ndSyncStorage, cancellationToken, internalCancellationTokenSource);
            }
        }

        /// <summary>
        /// Returns true when the caller should stop: either cancellation was already requested and
        /// the check is skipped, or the check found commands, which are appended to the container's
        /// list and saved before the internal source is cancelled. Returns false when the check
        /// found nothing. Because the token is shared, after one check finds commands, later checks
        /// of either kind are skipped.
        /// </summary>
        private bool CheckForCommandsWithinLock(
            object lockObject,
            Func<IEnumerable<ChangeCommand>> getChangeCommandsFunction,
            List<ChangeCommand> containerChangeCommands,
            INdSyncStorage ndSyncStorage,
            CancellationToken cancellationToken,
            CancellationTokenSource internalCancellationTokenSource)
        {
            lock (lockObject)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return true;
                }

                // Called inside the lock, so two workers never run the same verification at once.
                var changeCommands = getChangeCommandsFunction();
                if (changeCommands.Any() == false)
                {
                    return false;
                }

                containerChangeCommands.AddRange(changeCommands);
                changeCommandsManager.SaveChangeCommands(changeCommands, ndSyncStorage);
                // Stops the remaining containers from being fetched; Execute swallows the
                // resulting cancellation.
                internalCancellationTokenSource.Cancel();
                return true;
            }
        }

        private void ProcessSuccessfulContainerChangeListResult(
            List<ChangeCommand> containerChangeList,
            ContainerToSynchronize containerToSynchronize,
            INdSyncStorage ndSyncStorage,
            CancellationToken cancellationToken,
            CancellationTokenSource internalCancellationTokenSource)
        {
            // When the status check is needed and reports stop, this container's list is neither
            // saved nor confirmed here; commands that check found are already appended to the
            // list.
            if (synchronizedContentVerifier.CheckIfRepositoriesStatusesShouldBeVerified(containerChangeList) &&
                CheckForCommandsWithinLock(repositoriesStatusesCheckLock,
                    () => synchronizedContentVerifier.VerifyRepositoriesStatuses(),
                    containerChangeList, ndSyncStorage, cancellationToken, internalCancellationTokenSource))
            {
                return;
            }

            // Commands are saved before the change list is confirmed, so a confirmation never
            // precedes storing its commands.
            changeCommandsManager.SaveChangeCommands(containerChangeList, ndSyncStorage);

            changeListProvider.ConfirmChangeListForContainer(containerToSynchronize);

            // synced document deletion
            var commandsForSynchronizedDocumentDeletion =
                synchronizedContentVerifier.VerifyContainerSynchronizedDocuments(
                    containerToSynchronize.EnvelopeId, containerToSynchronize.UserId, containerChangeList,
                    ndSyncStorage, cancellationToken).ToList();

            // The deletion commands are stored and then appended, so they reach the pull processor
            // with the container's own commands.
            changeCommandsManager.SaveChangeCommands(commandsForSynchronizedDocumentDeletion, ndSyncStorage);

            containerChangeList.AddRange(commandsForSynchronizedDocumentDeletion);
        }
    }
}
