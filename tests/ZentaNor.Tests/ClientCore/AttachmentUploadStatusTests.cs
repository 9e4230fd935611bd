using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Tests.Rest;

namespace ZentaNor.Tests.ClientCore
{
    [Collection(LocalDatabase.Collection)]
    public class AttachmentUploadStatusTests
    {
        /// <summary>
        /// The fake answers the attachment upload only on routes built from this id, and the
        /// attachment is registered on the same id.
        /// </summary>
        private const string DocumentId = "4821-1180-2237";

        // Job A9: the tray (NotifyViewModel) counts an echoed attachment as uploading from the message whose state is Started, which
        // its balloon shows as uploading, until the echoing's message of the upload's end for the same file. The attachment
        // goes up through the echoing (Echoing.UploadDocumentAttachment), the upload queue and the attachment uploader; a pdf that
        // is not handed off is then released from the echo (RenviDexHandOffManager.ShouldBeClosedOnCheckIn).
        [Fact]
        public void TheTraySeesAnAttachmentUploadStartAndEnd()
        {
            // Only the attachment PUT gets an attachment back; every other call the echoing makes
            // while it starts gets an empty object.
            using (var server = new FakeApiServer(request =>
                request.Method == "PUT" && request.PathAndQuery.StartsWith($"/v2/Document/{DocumentId}/attachment")
                    ? FakeApiServer.Response.Json("{\"Id\":\"attachment-1\",\"Type\":\"ndComparison\"}")
                    : FakeApiServer.Response.Json("{}")))
            using (var host = new ClientHost(server))
            {
                var echoing = host.SignInAndStartEchoing();
                var messages = new List<UploadDocumentAttachmentMessage>();
                // Messages can arrive on another thread than the test's, so each one is added
                // under the list's lock.
                host.Container.Resolve<IEventStream>().Of<UploadDocumentAttachmentMessage>().Subscribe(message => { lock (messages) messages.Add(message); });
                var path = Path.Combine(host.Folder, "Lease comparison.pdf");
                // The file has to exist, with content, before it is registered and uploaded.
                File.WriteAllText(path, "What changed in the lease");
                var attachment = host.Container.Resolve<IEchoingAttachmentsDataAdapter>().RegisterDocumentAttachment(ClientHost.UserId, DocumentId, path,
                    "Lease comparison", "pdf", "Comparison", "ndComparison", DateTime.UtcNow, EchoingFileState.Update, true);

                echoing.UploadDocumentAttachment(attachment);

                // The wait ends once a message past Started has arrived and the pdf has left the
                // echo, or after 30 seconds; the asserts then report what was seen.
                var deadline = DateTime.Now.AddSeconds(30);
                while ((!messages.ToList().Any(message => message.SaveStatus != SaveStatus.Started) || File.Exists(path)) && DateTime.Now < deadline)
                {
                    Thread.Sleep(100);
                }

                var seen = messages.ToList();
                // On failure this lists every status seen and every exception the client logged,
                // which is often the only trace of a swallowed error.
                Assert.True(seen.Count >= 2, "messages: " + string.Join(", ", seen.Select(message => message.SaveStatus)) + "; " + string.Join(", ", host.Logged.Logged.Select(e => e.Message)));
                Assert.Equal(SaveStatus.Started, seen.First().SaveStatus);
                Assert.Equal(SaveStatus.Uploading, seen.First().SaveStatus);
                Assert.Equal(SaveStatus.Uploaded, seen.Last().SaveStatus);
                // Every message, from start to end, names the same file.
                Assert.All(seen, message => Assert.Equal(path, message.FullFilePath));
                Assert.Equal("Lease comparison.pdf", seen.First().DocumentAttachmentName);
                // The pdf is released from the echo after its upload, so the file must be gone.
                Assert.False(File.Exists(path), string.Join(", ", host.Logged.Logged.Select(e => e.Message)));
            }
        }
    }
}
