/*
 * Tests for the synchronization circuit breaker. CircuitBreakerAnalyzer trips when enough updates
 * fall in one rolling window, or enough create-and-delete replacements fall within one container.
 * The settings adapter ignores out-of-range values and refuses to store them.
 * SuspiciousActivitiesManager marks a removed document's activity as unsynced or deleted depending
 * on where it was removed. Activities are built at second offsets from one fixed start, so every
 * window boundary in the traces below is exact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moq;
using Xunit;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity;
using SyncSettings = ZentaNor.SyncClient.Common.Properties.Settings;

namespace ZentaNor.Tests.NdSync
{
    // Job D3: the circuit breaker stops synchronization when many files are changed, or replaced, in a short time.
    public class CircuitBreakerTests
    {
        /// <summary>
        /// A fixed UTC instant keeps the activity times deterministic, whatever clock the test runs
        /// on.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Path and ParentContainerId both carry the container id, so the grouping holds whichever
        /// of the two the analyzer reads.
        /// </summary>
        private static CircuitBreakerSuspiciousActivity Activity(CircuitBreakerActivityType type, int secondsAfterStart, string containerId = "C1") =>
            new CircuitBreakerSuspiciousActivity
            {
                Type = type,
                ParentContainerId = containerId,
                Path = containerId,
                OccurrenceDateTimeUtc = Start.AddSeconds(secondsAfterStart)
            };

        [Fact]
        public void UpdatesTripTheBreakerOnlyWhenEnoughFallInOneRollingTimeFrame()
        {
            var analyzer = new CircuitBreakerAnalyzer();
            var oneMinute = TimeSpan.FromMinutes(1);

            // In the burst, all four updates fall within 50 seconds, so any three fit in one
            // minute. In the spread, the gaps are 50, 60 and 60 seconds, so a one-minute window
            // holds at most two updates.
            var burst = new[] { 0, 10, 20, 50 }.Select(s => Activity(CircuitBreakerActivityType.Update, s)).ToList();
            var spread = new[] { 0, 50, 110, 170 }.Select(s => Activity(CircuitBreakerActivityType.Update, s)).ToList();

            Assert.True(analyzer.CheckIfCircuitBreakerCriteriaMet(burst, 3, oneMinute));
            Assert.False(analyzer.CheckIfCircuitBreakerCriteriaMet(spread, 3, oneMinute));
            // Two updates are below the threshold of 3 however close together they are.
            Assert.False(analyzer.CheckIfCircuitBreakerCriteriaMet(burst.Take(2).ToList(), 3, oneMinute));
        }

        [Fact]
        public void ReplacingFilesTripsTheBreakerOnlyWithinOneContainer()
        {
            var analyzer = new CircuitBreakerAnalyzer();
            var oneMinute = TimeSpan.FromMinutes(1);

            // Each listed container adds a Create and a Delete at the same offset, equal to its
            // index, so three replacements fit within 2 seconds.
            List<CircuitBreakerSuspiciousActivity> Replacements(params string[] containers) => containers
                .SelectMany((container, i) => new[]
                {
                    Activity(CircuitBreakerActivityType.Create, i, container),
                    Activity(CircuitBreakerActivityType.Delete, i, container)
                })
                .ToList();

            Assert.True(analyzer.CheckIfCircuitBreakerCriteriaMet(Replacements("C1", "C1", "C1"), 3, oneMinute));
            // Here C1 has two replacements and C2 one, so no single container reaches 3.
            Assert.False(analyzer.CheckIfCircuitBreakerCriteriaMet(Replacements("C1", "C1", "C2"), 3, oneMinute));
            // Three creates within 2 seconds do not trip the breaker, so a create counts toward it
            // only when paired with a delete.
            Assert.False(analyzer.CheckIfCircuitBreakerCriteriaMet(
                Replacements("C1", "C1", "C1").Where(activity => activity.Type == CircuitBreakerActivityType.Create).ToList(), 3, oneMinute));
        }

        [Fact]
        public void SettingsOutOfTheAllowedRangeFallBackToTheDefaultAndCannotBeSet()
        {
            // SyncSettings.Default is one process-wide settings object, so the original value is
            // saved here and restored in finally to leave other tests unaffected.
            var settings = SyncSettings.Default;
            var adapter = new CircuitBreakerSettingsAdapter(settings, Mock.Of<ICircuitBreakerLogger>());
            var saved = settings.CircuitBreakerActivities;

            try
            {
                // The value 100 is written straight into the settings, past the adapter's check,
                // and the getter then reports the default of 10 instead.
                settings.CircuitBreakerActivities = 100;
                Assert.Equal(10, adapter.GetCircuitBreakerActivitiesNumber());

                adapter.SetCircuitBreakerActivitiesNumber(25);
                Assert.Equal(25, adapter.GetCircuitBreakerActivitiesNumber());

                // The rejected value 1 leaves the stored 25 in place, so a failed set changes
                // nothing.
                Assert.Throws<ArgumentOutOfRangeException>(() => adapter.SetCircuitBreakerActivitiesNumber(1));
                Assert.Equal(25, settings.CircuitBreakerActivities);
            }
            finally
            {
                settings.CircuitBreakerActivities = saved;
            }
        }
        [Fact]
        public void ADocumentRemovedLocallyIsMarkedUnsyncedAndOneDeletedOnTheWebDeleted()
        {
            var local = new CircuitBreakerSuspiciousActivity { Type = CircuitBreakerActivityType.Update };
            var web = new CircuitBreakerSuspiciousActivity { Type = CircuitBreakerActivityType.Update };
            var localDocument = new SyncItem { EnvelopeId = "E1" };
            var webDocument = new SyncItem { EnvelopeId = "E2" };
            var storage = Mock.Of<INdSyncStorage>();
            // The adapter hands back the test's own activity objects, so the types the manager
            // writes can be read back from local and web.
            var adapter = Mock.Of<ISuspiciousActivitiesAdapter>(a =>
                a.GetSuspiciousActivity(localDocument, storage) == local && a.GetSuspiciousActivity(webDocument, storage) == web);
            var manager = new SuspiciousActivitiesManager(adapter, Mock.Of<ICircuitBreakerMetadataProvider>(), Mock.Of<ICircuitBreakerSettingsAdapter>(),
                new CircuitBreakerAnalyzer(), Mock.Of<INdSyncStorageProvider>(), Mock.Of<ICircuitBreakerActivityChangeNotifier<CircuitBreakerSuspiciousActivity>>(),
                Mock.Of<IEnvironmentHelper>(), Mock.Of<ICircuitBreakerLogger>());

            // False stands for the local removal and true for the web removal; each adds its flag
            // to Update instead of replacing it.
            manager.ProcessSyncedDocumentRemoval(localDocument, false, storage);
            manager.ProcessSyncedDocumentRemoval(webDocument, true, storage);

            Assert.Equal(CircuitBreakerActivityType.Update | CircuitBreakerActivityType.Unsync, local.Type);
            Assert.Equal(CircuitBreakerActivityType.Update | CircuitBreakerActivityType.Delete, web.Type);
        }
    }
}
