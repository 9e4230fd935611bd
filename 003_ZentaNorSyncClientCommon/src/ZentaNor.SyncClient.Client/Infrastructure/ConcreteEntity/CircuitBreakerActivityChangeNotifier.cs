/*
 * Publishes CircuitBreakerActivityModifiedMessage events for activity records of type T on the
 * global event stream. It can publish a single message directly, or first save the storage and
 * then publish one message per modified activity, each message marked with whether the activity
 * was removed.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class CircuitBreakerActivityChangeNotifier<T> : ICircuitBreakerActivityChangeNotifier<T> where T : CircuitBreakerActivityBase
    {
        private readonly IEventStream globalEvents;

        public CircuitBreakerActivityChangeNotifier(IEventStream globalEvents)
        {
            this.globalEvents = globalEvents;
        }

        public void NotifyAboutModifiedActivity(T circuitBreakerActivity, bool isRemoved)
        {
            globalEvents.Push(CreateModifyMessage(circuitBreakerActivity, isRemoved));
        }

        public void SaveAndNotifyAboutModifiedActivities(IEnumerable<T> modifiedCircuitBreakerActivities, INdSyncStorage ndSyncStorage)
        {
            // IsDeleted is read for every activity, and ToList materializes the results before
            // SaveChanges runs. The removal flags therefore reflect the storage state as it was
            // before saving.
            var circuitBreakerActivitiesMessages = modifiedCircuitBreakerActivities.Select(activity => new
            {
                CircuitBreakerActivity = activity,
                IsRemoved = ndSyncStorage.IsDeleted(activity),
            }).ToList();

            ndSyncStorage.SaveChanges();

            // Messages are pushed only after SaveChanges returns, so listeners are not notified of
            // changes that failed to save.
            foreach (var circuitBreakerActivityMessage in circuitBreakerActivitiesMessages)
            {
                NotifyAboutModifiedActivity(circuitBreakerActivityMessage.CircuitBreakerActivity, circuitBreakerActivityMessage.IsRemoved);
            }
        }

        private CircuitBreakerActivityModifiedMessage<T> CreateModifyMessage(T circuitBreakerActivity, bool isRemoved)
        {
            return new CircuitBreakerActivityModifiedMessage<T>(circuitBreakerActivity, isRemoved);
        }
    }
}
