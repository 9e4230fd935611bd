/*
 * Drives DocumentImportRestApiService against a local HTTP server. It first creates a document
 * envelope with a POST, then uploads a temporary file's content to that envelope's first version
 * with a PUT. It then checks both recorded requests, the checksum the service returns and the
 * upload progress raised through the import's event manager. The progress tracker and the service
 * share one context manager, which is how progress from the upload reaches the event manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Moq;
using Xunit;
using ZentaNor.Client.Common.Contracts.Interfaces;
using HostInfo = ZentaNor.Client.Common.Contracts.Models.HostInfo;
using ZentaNor.Client.DocumentImport;
using ZentaNor.Contexts;
using ZentaNor.DocumentImport;
using ZentaNor.DocumentImport.Contracts.EventArgs;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Tests.Rest;

namespace ZentaNor.Tests.ClientHost
{
    // Job A14, the host's side of the import's REST calls: an envelope is made in the chosen folder with its profile, and
    // its content is sent with the checksum in the import's REST context, whose progress the import tab follows.
    public class DocumentImportRestApiServiceTests
    {
        [Fact]
        public void EnvelopeIsCreatedAndItsContentSentWithTheImportsProgress()
        {
            // The file holds the five bytes "hello", matching the size 5 passed to
            // UploadDocumentAsync and the ItemSize asserted at the end.
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "hello");
            // Any POST gets the created envelope with id 4811-1; every other request, including
            // the PUT, gets a body carrying the server checksum c-server.
            using (var server = new FakeApiServer(request => FakeApiServer.Response.Json(request.Method == "POST"
                ? "{\"standardAttributes\":{\"id\":\"4811-1\",\"envId\":\"4811-1\"}}"
                : "{\"id\":\"4811-1\",\"checksum\":\"c-server\"}")))
            {
                var contextManager = new ContextManager<IRestApiContext>();
                var importEvents = new DocumentImportEventManager();
                var progress = new List<DocumentUploadProgressChangedEventArgs>();
                importEvents.DocumentUploadProgressChanged += (sender, e) => progress.Add(e);
                var hostSettings = new Mock<IHostSettingsProvider>();
                hostSettings.Setup(h => h.GetCurrentSettings()).Returns(new HostInfo { Name = new Uri(server.BaseUrl).Authority });
                var configuration = new Mock<IRestClientConfiguration>();
                configuration.Setup(c => c.HostUriFormat).Returns("http://{0}/");
                // The product name and version make up the "renviDex/4.3" part of the User-Agent
                // header asserted below.
                configuration.Setup(c => c.ProductName).Returns("renviDex");
                configuration.Setup(c => c.ProductVersion).Returns("4.3");
                var service = new DocumentImportRestApiService(new RestApi(new TestClientData(server.BaseUrl)).Facade, contextManager,
                    hostSettings.Object, new DocumentImportProgressTracker(contextManager, importEvents), configuration.Object);
                // Identifies this upload in the progress events; the last assertion looks for it
                // there.
                var entityId = Guid.NewGuid();

                var envelope = service.CreateDocumentAsync("a.txt", "4811-0", new List<ProfileAttribute> { new ProfileAttribute { Id = 3, Value = "CLIENT-1" } },
                    true, default).Result;
                // The PUT goes to 4811-1, the id from the POST response, and "c1" is the client's
                // checksum that must appear in the x-checksum header.
                var checksum = service.UploadDocumentAsync(envelope.DocInfo.Envelope, file, 5, entityId, "c1", "SHA256", false, true,
                    DateTime.UtcNow, DateTime.UtcNow, default).Result;

                // The value returned is the server's checksum, not the "c1" the client sent.
                Assert.Equal("c-server", checksum);
                var requests = server.Requests;
                Assert.StartsWith("POST /v1/Document", requests[0].Method + " " + requests[0].PathAndQuery);
                Assert.Contains("4811-0", requests[0].Body);
                Assert.Contains("CLIENT-1", requests[0].Body);
                Assert.StartsWith("PUT /v1/Document/4811-1/1?", requests[1].Method + " " + requests[1].PathAndQuery);
                Assert.Contains("persistLastModified=true", requests[1].PathAndQuery);
                Assert.Contains("hello", requests[1].Body);
                Assert.Equal("c1", requests[1].Headers["x-checksum"]);
                Assert.Contains("renviDex/4.3", requests[1].Headers["User-Agent"]);
                Assert.Contains(progress, e => e.ItemId == entityId && e.ItemSize == 5);
            }

            File.Delete(file);
        }
    }
}
