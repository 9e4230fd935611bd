/*
 * Tests opening a document. The first test follows an open from EchoingClientFacade through a fake
 * server, which answers by path, down to a checked-out echo copy in the host folder. It collects
 * the worker's result from a BlockingCollection because the result arrives on another thread. The
 * second test checks only the request that the already-opened warning's Open command hands a
 * mocked service adapter.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Moq;
using Xunit;
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Presentation.ViewModels.OpenedDocuments;
using ZentaNor.Tests.Rest;
using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;

namespace ZentaNor.Tests.ClientCore
{
    /// <summary>
    /// Shares the LocalDatabase collection, so it never runs in parallel with the other database
    /// tests.
    /// </summary>
    [Collection(LocalDatabase.Collection)]
    public class OpenDocumentTests
    {
        /// <summary>
        /// Used both in the fake server's routes and in the asserts, so a response always matches
        /// the request that asked for it.
        /// </summary>
        private const string DocumentId = "4821-1180-2236";

        // Job A3: a document opened through EchoingClientFacade (as the ndClick server and the COM API open one) is looked up on
        // the server, checked out to the user, and comes down as an echo copy in the user's echo folder, recorded in the local
        // database as checked out.
        [Fact]
        public void AnOpenedDocumentIsCheckedOutAndComesDownAsAnEchoCopy()
        {
            // The routes are: v2 info returns one official version with edit and view access; the
            // POST to the document returns it checked out; the version-1 request with a query
            // string (the trailing "?") returns the file body; anything else gets an empty object.
            using (var server = new FakeApiServer(request =>
                request.PathAndQuery.StartsWith($"/v2/Document/{DocumentId}/info")
                    ? FakeApiServer.Response.Json($"{{\"EnvId\":\"{DocumentId}\",\"DocId\":\"{DocumentId}\",\"Attributes\":{{\"Name\":\"Lease\",\"Ext\":\"docx\"}}," +
                                                  "\"Versions\":{\"Official\":1,\"Count\":1,\"Versions\":[{\"Number\":1,\"Label\":\"1\",\"Official\":true}]}," +
                                                  "\"Status\":{\"Access\":{\"Edit\":true,\"View\":true}}}")
                    : request.Method == "POST" && request.PathAndQuery == $"/v1/Document/{DocumentId}"
                        ? FakeApiServer.Response.Json($"{{\"id\":\"{DocumentId}\",\"envId\":\"{DocumentId}\",\"name\":\"Lease\",\"extension\":\"docx\"," +
                                                      "\"versions\":1,\"officialVer\":1,\"checkedOut\":{\"by\":\"J. Doe\"}}")
                        : request.PathAndQuery.StartsWith($"/v1/Document/{DocumentId}/1?")
                            ? new FakeApiServer.Response { Body = "The lease of the premises" }
                            : FakeApiServer.Response.Json("{}")))
            using (var host = new ClientHost(server))
            {
                host.SignInAndStartEchoing();
                // The worker publishes on another thread, and TryTake below blocks until a result
                // arrives or the time runs out.
                var results = new BlockingCollection<ObtainDocumentWorkerResult<ObtainDocumentResult>>();
                host.Container.Resolve<ObtainDocumentWorker>().Subscribe(results.Add);
                var facade = host.Container.Resolve<IEchoingClientFacade>();
                // The facade is started before the open and stopped in the finally block, so it
                // stops even when an assert fails.
                facade.Start();
                try
                {
                    facade.OpenDocument(DocumentId, OpenAction.Open, null);

                    // Allows up to 30 seconds for the whole lookup, checkout and download.
                    Assert.True(results.TryTake(out var result, TimeSpan.FromSeconds(30)), "no document came down");
                    Assert.True(result.DocumentResult.IsSuccessful, result.DocumentResult.ToString());
                    var localFileName = result.DocumentResult.Result.LocalFileName;
                    Assert.StartsWith(host.Folder, localFileName);
                    Assert.Equal("The lease of the premises", File.ReadAllText(localFileName));
                    // The local record is looked up by the downloaded path and must be in the
                    // Checkout state.
                    Assert.Equal(EchoingFileState.Checkout, host.Container.Resolve<IEchoingDataAdapter>().Read(ClientHost.UserId, localFileName).State);
                    // The checkout must have been asked of the server as a POST whose body
                    // mentions checkout.
                    Assert.Contains(server.Requests, request => request.Method == "POST" && request.Body.Contains("checkout"));
                }
                finally
                {
                    facade.Stop();
                }
            }
        }

        // The already-opened document warning: its Open launches the document again with the document's extension (no dot, as
        // the Office application wrappers list them), not the file name.
        [Fact]
        public void TheOpenedDocumentWarningOpensTheDocumentWithItsExtension()
        {
            var adapter = new Mock<IEchoingServiceAdapter>();
            // The warning gets only mocks, and its path is a Lease.docx in the temp folder, from
            // which the extension has to be taken.
            var viewModel = new OpenDocumentWarningViewModel(new Mock<IEventStream>().Object, adapter.Object)
            {
                EnvelopId = DocumentId, Version = 1, DocumentPath = Path.Combine(Path.GetTempPath(), "Lease.docx")
            };

            viewModel.Open.Execute(null);

            // The request must carry the document id and "docx" without the dot.
            adapter.Verify(a => a.OpenDocument(It.Is<ObtainDocumentWorkerRequest>(r => r.Id == DocumentId && r.Extension == "docx")));
        }
    }
}
