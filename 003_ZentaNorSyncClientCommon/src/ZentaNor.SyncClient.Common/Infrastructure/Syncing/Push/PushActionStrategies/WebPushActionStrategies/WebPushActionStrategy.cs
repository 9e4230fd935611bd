/*
 * Template for push actions that call the server. Execute runs the subclass's web call inside a
 * lock and passes the result to the success or failure handler according to IsSuccessful. It then
 * reports the outcome together with the overlay icon flag that the handlers may set.
 */
using System;
using System.Threading;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
    public abstract class WebPushActionStrategy<T> : IPushActionStrategy 
        where T : OperationResult
    {
        public abstract T ExecutePushActionOnWeb(CancellationToken token = default(CancellationToken));
        public abstract void HandleSuccessfulResult(T successfulResult, CancellationToken token = default(CancellationToken));
        public abstract void HandleNotSuccessfulResult(T notSuccessfulResult, CancellationToken token = default(CancellationToken));

        public bool ShouldItemOverlayIconBeUpdated
        {
            get;
            protected set;
        }
        
        public PushActionResult Execute(CancellationToken token = default)
        {
            var lockObject = GetWebPushActionLockObject();
            lock (lockObject)
            {
                var result = ExecutePushActionOnWeb(token);

                if (result.IsSuccessful)
                {
                    HandleSuccessfulResult(result, token);
                }
                else
                {
                    HandleNotSuccessfulResult(result, token);
                }

                return new PushActionResult(false, result.IsSuccessful, true, ShouldItemOverlayIconBeUpdated, false);
            }
        }

        public virtual object GetWebPushActionLockObject()
        {
            // The default lock object is a freshly boxed Guid on each call, so calls never wait on
            // each other unless a subclass returns a shared object.
            return Guid.NewGuid();
        }
    }
}
