/*
 * Tests saving and the upload queue. The first test saves a checked-out echo copy through
 * MetadataPersistenceManager and walks the returned after-save command chain with Commands to find
 * the single upload. It then plays the host's side by passing that command's values to Upload and
 * polls the fake server until the saved content arrives. The second test queues a file for a user
 * other than the signed-in one and waits until the queue lets the file go. It then stops the queue
 * and checks that the same file is accepted again.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.BusinessLogic.Uploading;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Tests.Rest;

namespace ZentaNor.Tests.ClientCore
{
    /// <summary>
    /// Shares the LocalDatabase collection, so it runs apart from the other database tests.
    /// </summary>
    [Collection(LocalDatabase.Collection)]
    public class SaveDocumentTests
    {
        /// <summary>
        /// Used in the fake server's routes and in the upload path assert.
        /// </summary>
        private const string DocumentId = "4821-1180-2237";

        // Job A4: an opened document saved onto itself goes through MetadataPersistenceManager.Save (kept checked out), and the
        // after-save commands it hands the add-in end with the upload; the host's side of that command (EchoingServiceAdapter.
        // SaveDocument -> Echoing.Upload) queues the echo copy and it reaches the server as the content of its version.
        [Fact]
        public void ASavedDocumentReachesTheServerAsAnUploadOfItsVersion()
        {
            // Any path that starts with the version-1 address, the upload included, gets the
            // document with a modified date. Info and the POST are matched first.
            using (var server = new FakeApiServer(request =>
                request.PathAndQuery.StartsWith($"/v2/Document/{DocumentId}/info")
                    ? FakeApiServer.Response.Json($"{{\"EnvId\":\"{DocumentId}\",\"DocId\":\"{DocumentId}\",\"Attributes\":{{\"Name\":\"Lease\",\"Ext\":\"docx\"}}," +
                                                  "\"Versions\":{\"Official\":1,\"Count\":1,\"Versions\":[{\"Number\":1,\"Label\":\"1\",\"Official\":true}]}}")
                : request.Method == "POST" && request.PathAndQuery == $"/v1/Document/{DocumentId}"
                    ? FakeApiServer.Response.Json($"{{\"id\":\"{DocumentId}\",\"envId\":\"{DocumentId}\",\"name\":\"Lease\",\"extension\":\"docx\"," +
                                                  "\"versions\":1,\"officialVer\":1}")
                    : request.PathAndQuery.StartsWith($"/v1/Document/{DocumentId}/1")
                        ? FakeApiServer.Response.Json($"{{\"id\":\"{DocumentId}\",\"envId\":\"{DocumentId}\",\"name\":\"Lease\",\"extension\":\"docx\"," +
                                                      "\"versions\":1,\"officialVer\":1,\"modified\":\"2024-05-01T10:00:00Z\"}")
                        : FakeApiServer.Response.Json("{}")))
            using (var host = new ClientHost(server))
            {
                // Keeps the echoing object that SignInAndStartEchoing returns, because the upload
                // below goes through it.
                var echoing = host.SignInAndStartEchoing();
                var document = new DocumentInfo { Id = DocumentId, Identifier = DocumentId, Name = "Lease", Extension = "docx", Version = 1, VersionLabel = "1" };
                // Creates the echo copy and its Checkout record, which is the state of an opened
                // document.
                var echoCopy = host.Container.Resolve<IFileCacheManager>().CreateUniqueEchoingFile(document, EchoingFileState.Checkout);
                // The body is a marker that the polling below looks for in the requests.
                File.WriteAllText(echoCopy.LocalFileName, "The lease, signed");

                // InitialFileName is the echo copy itself and the overwrite answer is Replace, so
                // this is a save of the document onto itself.
                var saved = host.Container.Resolve<MetadataPersistenceManager>().Save(new SaveModel
                {
                    InitialFileName = echoCopy.LocalFileName,
                    DocumentEchoInfo = host.Container.Resolve<IEchoingDataAdapter>().Read(ClientHost.UserId, echoCopy.LocalFileName),
                    SelectedItemModel = document,
                    FileName = "Lease",
                    OriginalDocumentName = "Lease",
                    OverwriteConfirmationAnswer = OverwriteConfirmationResult.Replace,
                    ProfileAttributes = new System.Collections.Generic.List<ProfileAttribute>(),
                    AddToRecent = true
                });

                Assert.True(saved.IsSuccessful, saved.ToString());
                // Single fails unless the OnSuccess chain holds exactly one upload command.
                var upload = Commands(saved.Result).OfType<UploadDocumentCommand>().Single();
                Assert.Equal(echoCopy.LocalFileName, upload.FullFileName);
                // The test fixes the second and third arguments; all the other values come from
                // the command.
                echoing.Upload(upload.FullFileName, upload.AddToRecent, false, true, upload.LogOverwriteAction, upload.OriginalDocumentName,
                    upload.DeleteIfFailed, upload.PreviousOfficialVersion, upload.SetOfficial);

                // The upload is queued and sent later, so the test polls the recorded requests
                // every 100 ms for up to 30 seconds.
                var deadline = DateTime.Now.AddSeconds(30);
                while (!server.Requests.ToList().Any(request => request.Body.Contains("The lease, signed")) && DateTime.Now < deadline)
                {
                    Thread.Sleep(100);
                }

                // Searches a fresh copy of the requests for the first one that carries the
                // content.
                var sent = server.Requests.ToList().FirstOrDefault(request => request.Body.Contains("The lease, signed"));
                // On failure, the message lists the logged exception messages.
                Assert.True(sent != null, "no upload reached the server: " + string.Join(", ", host.Logged.Logged.Select(e => e.Message)));
                // The content must be sent to the version-1 address of the document.
                Assert.StartsWith($"/v1/Document/{DocumentId}/1", sent.PathAndQuery);
            }
        }

        // Job A4: an upload queued for a user who is no longer signed in is dropped from the queue, and the same file can be
        // queued again afterwards.
        [Fact]
        public void AFileDroppedFromTheQueueForAnotherUserCanBeQueuedAgain()
        {
            // Every request gets an empty object, because only the queue's bookkeeping is under
            // test.
            using (var server = new FakeApiServer(_ => FakeApiServer.Response.Json("{}")))
            using (var host = new ClientHost(server))
            {
                host.SignInAndStartEchoing();
                var uploads = host.Container.Resolve<UploadManager>();
                // The queue must be started to process, and so drop, the entry.
                uploads.Start();
                var fileName = Path.Combine(host.Folder, "Lease.docx");
                File.WriteAllText(fileName, "The lease");
                // Enqueue returns true when it accepts the entry. Here the entry is for "user-2",
                // not for ClientHost.UserId.
                Assert.True(uploads.Enqueue(new DocumentUploadObject("user-2", DocumentId, 1, "1", false, fileName, false, false, false, null)));

                // Waits up to ten seconds until the file is neither queued nor protected.
                var deadline = DateTime.Now.AddSeconds(10);
                while (uploads.IsQueuedOrProtected(fileName) && DateTime.Now < deadline)
                {
                    Thread.Sleep(100);
                }

                // The queue is stopped before the second Enqueue. The test checks only that the
                // file is accepted again, not that it is uploaded.
                uploads.Stop();
                Assert.True(uploads.Enqueue(new DocumentUploadObject(ClientHost.UserId, DocumentId, 1, "1", false, fileName, false, false, false, null)));
            }
        }

        /// <summary>
        /// Yields the given command and then each OnSuccess successor until it reaches null. A null
        /// start yields nothing.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<BaseAfterSaveCommand> Commands(BaseAfterSaveCommand command)
        {
            for (; command != null; command = command.OnSuccess)
            {
                yield return command;
            }
        }
    }
}
