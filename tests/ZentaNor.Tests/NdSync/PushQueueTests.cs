using System;
using System.Collections.Generic;
using System.Threading;
using Moq;
using Xunit;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Providers;

namespace ZentaNor.Tests.NdSync
{
    // Job D3: the local changes queued as push actions are pushed to the server while synchronization runs.
    public class PushQueueTests
    {
        [Fact]
        public void APushRoundThatFailsDoesNotStopTheQueue()
        {
            var available = new ManualResetEventSlim(true);
            var secondRound = new ManualResetEventSlim();
            var rounds = 0;
            var processor = new Mock<IPushProcessor>();
            processor.Setup(p => p.ProcessPushActions(It.IsAny<CancellationToken>())).Returns(() =>
            {
                if (Interlocked.Increment(ref rounds) == 1)
                    throw new InvalidOperationException("the server did not answer");
                available.Reset();
                secondRound.Set();
                return new PushSyncResult();
            });
            var synchronizer = new PushSynchronizer(Mock.Of<IEventStream>(), Mock.Of<IExceptionLogger>(), Mock.Of<IPushActionsFilter>(),
                Mock.Of<IPushActionsManager>(manager => manager.PushActionAvailableEvent == available),
                Mock.Of<IPushProcessorProvider>(provider => provider.GetPushProcessor() == processor.Object),
                Mock.Of<IPushSyncResultProcessor>(),
                Mock.Of<IPushSynchronizerHelper>(helper => helper.QueueOfDelayedFilePushActions == new List<PushActionInfoDelayWrapper>()));

            synchronizer.StartProcessingQueue();
            try
            {
                Assert.True(secondRound.Wait(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                synchronizer.StopProcessingQueue();
            }
        }
    }
}
