/*
 * Runs the data-consistency actions for a user in a fixed order: creation dates first, then
 * envelope ids for unsynchronized items. Each action runs inside its own try block, so a failing
 * action is logged and the next one still runs.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.DataConsistency.Actions;

namespace ZentaNor.SyncClient.Common.Infrastructure.DataConsistency
{
    public class ConsistencyManager : IConsistencyManager
    {
        private readonly IConsistencyActionFactory consistencyActionFactory;
        private readonly IExceptionLogger exceptionLogger;

        public ConsistencyManager(IConsistencyActionFactory consistencyActionFactory, IExceptionLogger exceptionLogger)
        {
            this.consistencyActionFactory = consistencyActionFactory;
            this.exceptionLogger = exceptionLogger;
        }

        public void PopulateStorageWithMissingInformation(string userId)
        {
            foreach (var dataConsistencyAction in GetDataConsistencyActions())
            {
                try
                {
                    dataConsistencyAction.Execute(userId);
                }
                catch (Exception exception)
                {
                    exceptionLogger.Log(exception, false);
                }
            }
        }

        /// <summary>
        /// Because this is an iterator, the factory is only asked for the second action after the
        /// first has executed. An exception thrown by the factory itself falls outside the try
        /// block in the caller's loop.
        /// </summary>
        private IEnumerable<IDataConsistencyAction> GetDataConsistencyActions()
        {
            yield return consistencyActionFactory.GetPopulateMissingCreationDatesAction();

            yield return consistencyActionFactory.GetPopulateNotSynchronizedItemsMissingEnvelopeIdsAction();
        }
    }
}
