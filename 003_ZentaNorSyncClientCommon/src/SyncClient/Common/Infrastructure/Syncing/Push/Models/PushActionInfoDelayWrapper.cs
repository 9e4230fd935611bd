/*
 * Pairs a push action info with a waiting deadline that is fixed once, at construction, from the
 * local clock.
 */
using System;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models
{
    public class PushActionInfoDelayWrapper
    {
        private const int DelayForWaitingNextEvent = 1;



        public PushActionInfoDelayWrapper(PushActionInfo pushActionInfo, bool timeExpired = false)
        {
            PushActionInfo = pushActionInfo;

            var now = DateTime.Now;

            // If built at time T, the deadline is T plus one second, or T minus one second when
            // timeExpired is set, so the deadline is already past.
            ExpirationTimeForWaiting = now.AddSeconds(timeExpired ? -DelayForWaitingNextEvent : DelayForWaitingNextEvent);
        }



        public PushActionInfo PushActionInfo { get; }

        public DateTime ExpirationTimeForWaiting { get; }
    }
}
