/*
 * Tests for pushing queued local changes. PushSynchronizer's background loop keeps running rounds
 * after one throws. PushActionsManager stores a rename once when two threads add the same rename
 * at the same time. Both tests order their threads with ManualResetEventSlim signals and bound
 * each wait so a failure does not hang the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using Xunit;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Providers;

namespace ZentaNor.Tests.NdSync
{
    // Job D3: the local changes queued as push actions are pushed to the server while synchronization runs.
    public class PushQueueTests
    {
        [Fact]
        public void APushRoundThatFailsDoesNotStopTheQueue()
        {
            // Starts set, so the loop finds work at once and runs its first round.
            var available = new ManualResetEventSlim(true);
            var secondRound = new ManualResetEventSlim();
            var rounds = 0;
            var processor = new Mock<IPushProcessor>();
            processor.Setup(p => p.ProcessPushActions(It.IsAny<CancellationToken>())).Returns(() =>
            {
                // The first round throws. The second clears the availability event so the loop has
                // nothing more to take, then signals the test.
                if (Interlocked.Increment(ref rounds) == 1)
                    throw new InvalidOperationException("the server did not answer");
                available.Reset();
                secondRound.Set();
                return new PushSyncResult();
            });
            // The helper returns an empty delayed list, so the loop has no delayed file actions to
            // handle.
            var synchronizer = new PushSynchronizer(Mock.Of<IEventStream>(), Mock.Of<IExceptionLogger>(), Mock.Of<IPushActionsFilter>(),
                Mock.Of<IPushActionsManager>(manager => manager.PushActionAvailableEvent == available),
                Mock.Of<IPushProcessorProvider>(provider => provider.GetPushProcessor() == processor.Object),
                Mock.Of<IPushSyncResultProcessor>(),
                Mock.Of<IPushSynchronizerHelper>(helper => helper.QueueOfDelayedFilePushActions == new List<PushActionInfoDelayWrapper>()));

            synchronizer.StartProcessingQueue();
            try
            {
                // The 10-second limit turns a loop that stopped after the exception into a failure
                // instead of a hang.
                Assert.True(secondRound.Wait(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                // Stopping in finally ends the background loop even when the assertion fails.
                synchronizer.StopProcessingQueue();
            }
        }

        [Fact]
        public void TheSameChangeQueuedFromTwoThreadsAtOnceIsPushedOnce()
        {
            var firstIsStoring = new ManualResetEventSlim();
            var letFirstStore = new ManualResetEventSlim();
            var pathHelper = new Mock<IPathHelper>();
            // This callback holds the first Add partway through: it signals that it has arrived,
            // then blocks until the test releases it. It returns the previous path in the same
            // folder.
            pathHelper.Setup(helper => helper.GetRenamedItemPreviousPath(It.IsAny<string>(), It.IsAny<string>()))
                .Returns((string path, string previousName) =>
                {
                    firstIsStoring.Set();
                    letFirstStore.Wait();
                    return Path.Combine(Path.GetDirectoryName(path), previousName);
                });
            var manager = new PushActionsManager(Mock.Of<IPushActionFactory>(), pathHelper.Object);
            // Each call builds a new but equal rename from a.docx to b.docx in Matter.
            PushActionInfo Rename() => new PushActionInfo(PushActionType.Rename, Path.Combine("Matter", "b.docx"), "user", "a.docx");

            var first = Task.Run(() => manager.Add(new[] { Rename() }));
            // The second Add starts only once the first is held inside the manager.
            firstIsStoring.Wait(TimeSpan.FromSeconds(10));
            var second = Task.Run(() => manager.Add(new[] { Rename() }));
            // The pause gives the second Add time to reach the manager while the first is still
            // blocked.
            Thread.Sleep(500);
            letFirstStore.Set();
            Task.WaitAll(first, second);

            // Taking one action empties the queue, which shows the second rename was not stored
            // alongside the first.
            manager.TakePushAction();
            Assert.False(manager.CheckIfHasPushActions());
        }
    }
}
