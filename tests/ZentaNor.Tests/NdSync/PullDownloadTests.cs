/*
 * Drives NdSyncClient against a local fake REST server. One test runs the new-document pull
 * strategy: document 4811-1 is downloaded into a mocked temp file, then placed in a folder that
 * already holds a file of the same name. The other test reads a container's synced document ids
 * from a JSON reply. Each test gets its own root under the temp directory, removed on dispose.
 */
using System;
using System.IO;
using System.Linq;
using Moq;
using Xunit;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.DocumentUploader.Interfaces;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncClientSynchronizer;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.NewDocument;
using ZentaNor.SyncClient.Common.Infrastructure.TempFile;
using ZentaNor.Tests.Rest;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;
using IFileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IFileInfoHelper;

namespace ZentaNor.Tests.NdSync
{
    // Job D3: a document that the pull synchronization finds new on the server is downloaded through the REST API into its
    // synced folder, beside a local file of the same name.
    public class PullDownloadTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ndSync-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(root, true);

        [Fact]
        public void ANewServerDocumentIsDownloadedIntoItsFolderUnderAFreeName()
        {
            var folder = Path.Combine(root, "Matter");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Memo.docx"), "local");
            // The path the mocked temp file reports and writes lies in the root, outside the
            // target folder.
            var download = Path.Combine(root, "download.tmp");

            // Every request gets the same body, and the server records each request so its path
            // can be checked.
            using (var server = new FakeApiServer(request => new FakeApiServer.Response { Body = "content of 4811-1" }))
            {
                var rootLocation = Mock.Of<INdSyncRootFolderLocationProvider>(provider => provider.NdSyncRootFolderPath == root);
                var pathNormalizer = Mock.Of<IPathNormalizer>();
                // The identity normalizer passes paths through unchanged, because an empty Moq
                // mock would return null for a string.
                Mock.Get(pathNormalizer).Setup(normalizer => normalizer.NormalizeFileSystemPath(It.IsAny<string>())).Returns((string path) => path);
                var environmentHelper = Mock.Of<IEnvironmentHelper>();
                var pathHelper = new PathHelper(pathNormalizer, rootLocation, environmentHelper);

                var tempFile = new Mock<ITempFile>();
                tempFile.Setup(file => file.FullPath).Returns(download);
                // Open creates or truncates the download file, which receives the response body;
                // Dispose on the temp file is verified at the end.
                tempFile.Setup(file => file.Open(FileAccess.ReadWrite)).Returns(() => new FileStream(download, FileMode.Create));
                // Only the REST facade, the replica info, the temp file provider and the
                // normalizer carry behaviour here; the rest are empty mocks.
                var ndSyncClient = new NdSyncClient(new RestApi(new TestClientData(server.BaseUrl)).Facade,
                    Mock.Of<INdSyncReplicaManager>(manager => manager.GetReplica() == new NdSyncReplicaInfo("replica", "pc", "1.0")),
                    Mock.Of<IExceptionLogger>(), new System.Reactive.EventStream(), pathNormalizer,
                    Mock.Of<IEnvelopeIdToNdSyncContainerTypeConverter>(), Mock.Of<INdLinkProvider>(), environmentHelper,
                    Mock.Of<ITempFileProvider>(provider => provider.GetTempFile() == tempFile.Object), Mock.Of<INDSyncClientLocker>(),
                    Mock.Of<IRepositoryOptionsHelper>(), Mock.Of<IMultipartDocumentUploadHelper>(), Mock.Of<IFileInfoHelper>(),
                    Mock.Of<IMethodResultCache>());
                // Real FileInfoHelper and FileSystemOperationHelper, so the final file is written
                // on the real disk; storage, streams and icons are mocks.
                var fileSystem = new NdSyncFileSystemOperationHelper(Mock.Of<INdSyncStorageProvider>(), Mock.Of<IUserAdapter>(), pathHelper,
                    Mock.Of<IAlternateDataStreamManager>(), Mock.Of<IContainerIconManager>(), environmentHelper,
                    Mock.Of<IDirectoryAccessManager>(), new FileInfoHelper(), new FileSystemOperationHelper(Mock.Of<ILongPathExceptionHelper>()),
                    Mock.Of<INdSyncRegisteredFileSystemOperationsManager>(), Mock.Of<IActionLogger>());
                // The change as the pull receives it: item 4811-1 named Memo.docx under container
                // F1, clashing with the local file.
                var command = new ChangeCommand { ItemId = "4811-1", Name = "Memo.docx", ParentContainerId = "F1", UserId = "user" };

                // Initialize takes the target folder and the wanted name, and CreateDocument
                // returns the full path of the file it created.
                var created = new DownloadDocumentFromWebCreationStrategy(ndSyncClient, fileSystem, pathHelper, Mock.Of<IActionLogger>())
                    .Initialize(command, folder, command.Name)
                    .CreateDocument(new object());

                // Expected: the file lands in Matter under another name with the server's body,
                // the local Memo.docx keeps its text, and exactly one request went to the
                // document's REST path.
                Assert.Equal(folder, Path.GetDirectoryName(created));
                Assert.NotEqual("Memo.docx", Path.GetFileName(created));
                Assert.Equal("content of 4811-1", File.ReadAllText(created));
                Assert.Equal("local", File.ReadAllText(Path.Combine(folder, "Memo.docx")));
                Assert.StartsWith("/v1/Document/4811-1", server.Requests.Single().PathAndQuery);
                tempFile.Verify(file => file.Dispose());
            }
        }

        [Fact]
        public void TheSyncedDocumentIdsOfAContainerComeBackWhole()
        {
            Directory.CreateDirectory(root);
            // The reply carries a modification number and the id list; the list is expected back
            // intact in the result.
            using (var server = new FakeApiServer(request => FakeApiServer.Response.Json("{\"docModNum\":7,\"docs\":[\"4811-1\"]}")))
            {
                var ndSyncClient = new NdSyncClient(new RestApi(new TestClientData(server.BaseUrl)).Facade,
                    Mock.Of<INdSyncReplicaManager>(manager => manager.GetReplica() == new NdSyncReplicaInfo("replica", "pc", "1.0")),
                    Mock.Of<IExceptionLogger>(), new System.Reactive.EventStream(), Mock.Of<IPathNormalizer>(),
                    Mock.Of<IEnvelopeIdToNdSyncContainerTypeConverter>(), Mock.Of<INdLinkProvider>(), Mock.Of<IEnvironmentHelper>(),
                    Mock.Of<ITempFileProvider>(), Mock.Of<INDSyncClientLocker>(locker => locker.GetLockObject(It.IsAny<string>()) == new object()),
                    Mock.Of<IRepositoryOptionsHelper>(), Mock.Of<IMultipartDocumentUploadHelper>(), Mock.Of<IFileInfoHelper>(),
                    Mock.Of<IMethodResultCache>());

                var documentIds = ndSyncClient.GetContainerSynchronizedDocuments("F1");

                Assert.Equal(new[] { "4811-1" }, documentIds.Result);
            }
        }
    }
}
