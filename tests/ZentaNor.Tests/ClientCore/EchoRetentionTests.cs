/*
 * Tests three echo features: the retention cleaner, the attachment backup and the
 * predicted-documents synchronization. The first two run a client host over a fake API server, and
 * the third builds PredictedDocumentsCaching straight from mocks. The cleaner test seeds two
 * closed copies through ClosedCopy and backdates one past the retention. It then starts the file
 * cache manager and moves the host clock past one check interval before it looks at files and
 * records. The synchronization test routes background work through a mocked task factory, so it
 * can wait for the failing download before it starts the next synchronization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using Xunit;
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Tests.Rest;
using ClientSettings = ZentaNor.Client.Properties.Settings;
using Settings = ZentaNor.Client.Common.Properties.Settings;

namespace ZentaNor.Tests.ClientCore
{
    /// <summary>
    /// xUnit runs the test classes of one collection one after another, so these tests never run in
    /// parallel with the other classes of the LocalDatabase collection.
    /// </summary>
    [Collection(LocalDatabase.Collection)]
    public class EchoRetentionTests
    {
        // Job A7: the echo cleaner that the echo's start sets going (FileCacheManager.Start) removes at its next check the closed
        // echo copies last used longer ago than the echo retention, file and record, and keeps the others.
        [Fact]
        public void ClosedEchoCopiesPastTheRetentionAreRemovedAndTheOthersKept()
        {
            // Every request gets an empty JSON object, because the cleaner and the backup need no
            // server data.
            using (var server = new FakeApiServer(_ => FakeApiServer.Response.Json("{}")))
            using (var host = new ClientHost(server))
            {
                var echo = host.Container.Resolve<IEchoingDataAdapter>();
                // Both copies are saved as closed (NotActual) with the file's own last-write time,
                // so only the backdating below sets them apart.
                var expired = ClosedCopy(host, echo, "4821-0001", "Old memo");
                var recent = ClosedCopy(host, echo, "4821-0002", "New memo");
                // Marks the copy as last used one day more than the retention ago, so it is past
                // the limit. With a 30-day retention it is marked 31 days back.
                echo.UpdateAccessed(ClientHost.UserId, expired, DateTime.Now.AddDays(-Settings.Default.EchoRetention - 1));

                // The cleaner starts only after both records exist, so its first check sees both
                // of them.
                host.Container.Resolve<IFileCacheManager>().Start(host.Folder, ClientHost.UserId);
                // Moves the host clock one second past the check interval, which is read as
                // seconds, so the cleaner's next check is due.
                host.Clock.AdvanceTo(DateTimeOffset.UtcNow.AddSeconds(ClientSettings.Default.ExpirationCheckInterval + 1));

                Assert.False(File.Exists(expired));
                Assert.Null(echo.Read(ClientHost.UserId, expired));
                Assert.True(File.Exists(recent));
                Assert.NotNull(echo.Read(ClientHost.UserId, recent));
                // The cleaning must not log any exception.
                Assert.Empty(host.Logged.Logged);
            }
        }

        // Job A7: backing up an echoed attachment that is open for editing records the backup and keeps the attachment's state, so
        // the cleaner does not take it for a closed one.
        [Fact]
        public void AnAttachmentBackupKeepsTheAttachmentsState()
        {
            using (var server = new FakeApiServer(_ => FakeApiServer.Response.Json("{}")))
            using (var host = new ClientHost(server))
            {
                // Registering an echoed attachment needs a signed-in user with echoing started.
                host.SignInAndStartEchoing();
                var attachments = host.Container.Resolve<IEchoingAttachmentsDataAdapter>();
                var path = Path.Combine(host.Folder, "Lease comparison.pdf");
                File.WriteAllText(path, "What changed in the lease");
                // The attachment is registered in the Update state, which is the state the backup
                // must leave untouched.
                var attachment = attachments.RegisterDocumentAttachment(ClientHost.UserId, "4821-0003", path,
                    "Lease comparison", "pdf", "Comparison", "ndComparison", DateTime.UtcNow, EchoingFileState.Update, true);

                // The returned backup name is compared with the stored record, so the backup has
                // to be written to the attachment's record.
                var backup = host.Container.Resolve<INdDocumentsBackupManager>().BackupDocumentAttachment(attachment);

                Assert.Equal(backup, attachments.ReadDocumentAttachment(path).BackupFileName);
                Assert.Equal(EchoingFileState.Update, attachments.ReadDocumentAttachment(path).AttachmentState);
            }
        }

        // Job A7: a predicted-documents synchronization whose download throws in the background does not hold back the next one.
        [Fact]
        public void ASynchronizationAfterAFailedDownloadIsNotHeldBack()
        {
            // Holds the last task the mocked factory started, so the test can wait for that task.
            Task background = null;
            var tasks = new Mock<ITaskFactoryHelper>();
            // Each StartNew runs its action on the thread pool and keeps the task in background.
            tasks.Setup(helper => helper.StartNew(It.IsAny<Action>())).Returns<Action>(action => background = Task.Run(action));
            var documents = new Mock<IPredictedDocumentsHelper>();
            // Every synchronization gets one document to download, so a download is always tried.
            documents.Setup(helper => helper.BuildCacheDocumentActivitiesCollection(It.IsAny<List<LocalCachedDocumentInfo>>(), It.IsAny<List<DocumentInfo>>()))
                .Returns(() => new List<CacheDocumentActivityInfo> { new CacheDocumentActivityInfo(new LocalCachedDocumentInfo(), CacheDocumentActivityType.Downloading) });
            // The download throws inside the background action. Task.Wait then rethrows the
            // IOException wrapped in an AggregateException.
            documents.Setup(helper => helper.DownloadDocument(It.IsAny<LocalCachedDocumentInfo>(), It.IsAny<CancellationToken>())).Throws(new IOException("The disk is full"));
            // The loose mocks return defaults. Only the server adapter (a successful empty list
            // with "1") and the user adapter (the test user) are given answers.
            var caching = new PredictedDocumentsCaching(Mock.Of<IThreadingTimer>(), Mock.Of<IPredictionLocalCachingSynchronizationAdapter>(),
                Mock.Of<IZentaNorAdapter>(adapter => adapter.GetPredictedLocalCachingDocuments(It.IsAny<string>()) ==
                    OperationResult.Successful(Tuple.Create(new List<DocumentInfo>(), "1"))),
                tasks.Object, Mock.Of<ILocalCachedDocumentsAdapter>(), Mock.Of<IEchoingSettingsAdapter>(), documents.Object,
                Mock.Of<IRandomNamesGenerator>(), Mock.Of<Client.Common.Contracts.netfx.System.Reactive.IEventStream>(), Mock.Of<IExceptionLogger>(),
                Mock.Of<IUserAdapter>(users => users.GetCurrentUserId() == OperationResult.Successful(ClientHost.UserId)));

            // This first synchronization starts the failing background download.
            caching.StartSynchronization(false);
            // Waiting here makes sure the failure has happened before the second call.
            Assert.Throws<AggregateException>(() => background.Wait());

            // The second call runs on its own task with a ten-second limit, so a hang fails with
            // this message instead of blocking the run.
            Assert.True(Task.Run(() => caching.StartSynchronization(false)).Wait(TimeSpan.FromSeconds(10)), "the next synchronization waits forever");
        }

        /// <summary>
        /// Writes a .docx named after the memo into the host folder and records it as a closed echo
        /// copy. Returns its path, which the adapter uses as the record's key.
        /// </summary>
        private static string ClosedCopy(ClientHost host, IEchoingDataAdapter echo, string id, string name)
        {
            var fileName = Path.Combine(host.Folder, name + ".docx");
            File.WriteAllText(fileName, name);
            // Saved as version 1 with IsEcho set and the file's last-write ticks as its stamp.
            echo.Save(ClientHost.UserId, fileName, new DocumentInfo { Id = id, Version = 1, Name = name, Extension = "docx", IsEcho = true },
                EchoingFileState.NotActual, File.GetLastWriteTimeUtc(fileName).Ticks);
            return fileName;
        }
    }
}
