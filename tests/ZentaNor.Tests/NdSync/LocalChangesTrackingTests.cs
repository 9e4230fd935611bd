/*
 * Builds a real folder tree under the temp directory and reads it with FileSystemSnapshotProvider.
 * It compares that snapshot with a hand-made storage snapshot of what the local database holds,
 * and SnapshotChangesDetector turns the differences into push actions. Envelope ids, read through
 * the EnvId alternate stream, come from a dictionary filled as items are created. Another test
 * runs DirectoryChangeWatcher until its watch reports an error and checks that it still stops.
 * Each test gets its own root, deleted on dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using Xunit;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Factories;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Providers;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.Tests.NdSync
{
    // Job D3: changes made in the ndSync folder while it was not watched become push actions.
    public class LocalChangesTrackingTests : IDisposable
    {
        private const string UserId = "user";
        private static readonly DateTime OldDate = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// xUnit makes a new instance per test, so each test gets a fresh GUID-named root and
        /// cannot collide with other runs or leftovers.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "ndSync-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Maps a full path to the envelope id the mocked stream manager returns; a path with no
        /// entry reads as null, meaning no envelope.
        /// </summary>
        private readonly Dictionary<string, string> envelopeIds = new Dictionary<string, string>();

        /// <summary>
        /// Every test creates the root first, because deleting a missing directory throws.
        /// </summary>
        public void Dispose() => Directory.Delete(root, true);

        /// <summary>
        /// Creates a folder, or a file whose text is its relative path, and records the envelope id
        /// under the full path when one is given.
        /// </summary>
        private string Create(string relativePath, string envelopeId, bool isFolder = false)
        {
            var fullPath = Path.Combine(root, relativePath);
            if (isFolder)
                Directory.CreateDirectory(fullPath);
            else
                File.WriteAllText(fullPath, relativePath);

            if (envelopeId != null)
                envelopeIds[fullPath] = envelopeId;

            return fullPath;
        }

        /// <summary>
        /// Builds an entry as the database would hold it for the user; a folder gets null where a
        /// file gets OldDate.
        /// </summary>
        private static ItemSnapshot Stored(string relativePath, string envelopeId, string parentId, DateTime modified, bool isFolder = false) =>
            new ItemSnapshot(UserId, envelopeId, parentId, relativePath, isFolder ? (DateTime?)null : OldDate, modified, isFolder);

        [Fact]
        public void NewRenamedAndRemovedFilesAreFoundAndUnchangedOnesAreLeftAlone()
        {
            Directory.CreateDirectory(root);
            Create("Matter", "F1", isFolder: true);
            var unchanged = Create(Path.Combine("Matter", "a.docx"), "D1");
            var renamed = Create(Path.Combine("Matter", "b-renamed.docx"), "D2");
            Create(Path.Combine("Matter", "new.txt"), null);

            var rootLocation = Mock.Of<INdSyncRootFolderLocationProvider>(provider => provider.NdSyncRootFolderPath == root);
            // Long paths are reported as unsupported, so the short path limits apply while the
            // tree is read.
            var pathHelper = new PathHelper(Mock.Of<IPathNormalizer>(), rootLocation,
                Mock.Of<IEnvironmentHelper>(helper => helper.CheckIfLongPathsAreSupported() == false));
            var environmentHelper = new EnvironmentHelperWrapper(rootLocation, new FileInfoHelper(), Mock.Of<IRepositoryOptionsHelper>());
            var streams = new Mock<IAlternateDataStreamManager>();
            // Any path is answered from envelopeIds for the EnvId stream; new.txt has no entry and
            // reads as null.
            streams.Setup(manager => manager.ReadAltStream(It.IsAny<string>(), "EnvId"))
                .Returns((string path, string stream) => envelopeIds.TryGetValue(path, out var id) ? id : null);

            var fileSystemSnapshot = new FileSystemSnapshotProvider(pathHelper, environmentHelper, new FileInfoHelper(), streams.Object)
                .GetFileSystemSnapshot(UserId, CancellationToken.None);

            // The database view holds F1 under an empty parent, a.docx with the file's real write
            // time, and b.docx under its old name with D2, the envelope of the renamed file. It
            // also holds gone.docx, which is not on disk.
            var storageSnapshot = new StorageSnapshot(new List<ItemSnapshot>
            {
                Stored("Matter", "F1", string.Empty, DateTime.MinValue, isFolder: true),
                Stored(Path.Combine("Matter", "a.docx"), "D1", "F1", File.GetLastWriteTimeUtc(unchanged)),
                Stored(Path.Combine("Matter", "b.docx"), "D2", "F1", File.GetLastWriteTimeUtc(renamed)),
                Stored(Path.Combine("Matter", "gone.docx"), "D3", "F1", OldDate)
            });

            // Expected results: new.txt has no envelope, so it is a create under F1. D2 appears
            // under another name, so it is a rename from b.docx. D3 has no file, so it is a
            // delete. a.docx matches on envelope, name and write time, so it yields nothing.
            var changes = new SnapshotChangesDetector(new SnapshotsMatcher(), Mock.Of<IActionLogger>())
                .DetectChanges(fileSystemSnapshot, storageSnapshot, CancellationToken.None)
                .ToList();

            // Sorting by action type makes the check independent of the detector's output order;
            // it relies on Create sorting before Rename and Rename before Delete.
            Assert.Collection(changes.OrderBy(change => change.ActionType),
                change =>
                {
                    Assert.Equal(PushActionType.Create, change.ActionType);
                    Assert.Equal(Path.Combine("Matter", "new.txt"), change.ItemRelativePath);
                    Assert.Equal("F1", change.ParentContainerEnvelopeId);
                },
                change =>
                {
                    Assert.Equal(PushActionType.Rename, change.ActionType);
                    Assert.Equal("D2", change.ItemEnvelopeId);
                    Assert.Equal("b.docx", change.ItemPreviousName);
                },
                change =>
                {
                    Assert.Equal(PushActionType.Delete, change.ActionType);
                    Assert.Equal("D3", change.ItemEnvelopeId);
                });
        }

        [Fact]
        public void AWatcherWhoseWatchFailedCanBeStopped()
        {
            Directory.CreateDirectory(root);
            var rootLocation = Mock.Of<INdSyncRootFolderLocationProvider>(provider => provider.NdSyncRootFolderPath == root);
            var pathHelper = new PathHelper(Mock.Of<IPathNormalizer>(), rootLocation, Mock.Of<IEnvironmentHelper>());
            var watcher = new DirectoryChangeWatcher(Mock.Of<IDirectoryAccessManager>(), pathHelper, Mock.Of<IFileSystemChangeFactory>(),
                Mock.Of<IExceptionLogger>(), Mock.Of<IActionLogger>());

            // The watch reads the folder through Windows' ReadDirectoryChangesW, which is not there under Mono: the watch fails.
            watcher.StartWatching();
            // The error callback of FileSystemChanges signals the failed watch; the wait is capped
            // at 10 seconds so the test goes on even without an error.
            var failed = new ManualResetEventSlim();
            watcher.FileSystemChanges.Subscribe(_ => { }, _ => failed.Set());
            failed.Wait(TimeSpan.FromSeconds(10));

            // StopWatching runs on another task with a 10 second cap, so a stop that hangs makes
            // the assertion fail instead of blocking the run.
            Assert.True(Task.Run(() => watcher.StopWatching()).Wait(TimeSpan.FromSeconds(10)));
            Assert.False(watcher.IsWatcherTurnedOn);
        }

        [Fact]
        public void AFileStillWithoutEnvelopeThatIsOnDiskIsNotReportedAsDeleted()
        {
            // draft.docx is on disk without an envelope, and the database holds it with a null
            // envelope and the same write time; no action, and in particular no delete, is
            // expected.
            Directory.CreateDirectory(root);
            Create("Matter", "F1", isFolder: true);
            var draft = Create(Path.Combine("Matter", "draft.docx"), null);

            var rootLocation = Mock.Of<INdSyncRootFolderLocationProvider>(provider => provider.NdSyncRootFolderPath == root);
            var pathHelper = new PathHelper(Mock.Of<IPathNormalizer>(), rootLocation,
                Mock.Of<IEnvironmentHelper>(helper => helper.CheckIfLongPathsAreSupported() == false));
            var environmentHelper = new EnvironmentHelperWrapper(rootLocation, new FileInfoHelper(), Mock.Of<IRepositoryOptionsHelper>());
            var streams = new Mock<IAlternateDataStreamManager>();
            streams.Setup(manager => manager.ReadAltStream(It.IsAny<string>(), "EnvId"))
                .Returns((string path, string stream) => envelopeIds.TryGetValue(path, out var id) ? id : null);

            var fileSystemSnapshot = new FileSystemSnapshotProvider(pathHelper, environmentHelper, new FileInfoHelper(), streams.Object)
                .GetFileSystemSnapshot(UserId, CancellationToken.None);

            var storageSnapshot = new StorageSnapshot(new List<ItemSnapshot>
            {
                Stored("Matter", "F1", string.Empty, DateTime.MinValue, isFolder: true),
                Stored(Path.Combine("Matter", "draft.docx"), null, "F1", File.GetLastWriteTimeUtc(draft))
            });

            var changes = new SnapshotChangesDetector(new SnapshotsMatcher(), Mock.Of<IActionLogger>())
                .DetectChanges(fileSystemSnapshot, storageSnapshot, CancellationToken.None);

            Assert.Empty(changes);
        }
    }
}
