using System;
using System.Reactive.Linq;
using Moq;
using Xunit;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Tests.OfficeAddIns
{
    // Job B10: a document the add-in asks for (e.g. from Word's compare dialog) is obtained through the client, one worker
    // at a time, and the worker hands on its local copy; a document the client cannot obtain comes back as not downloaded.
    public class DownloadWorkerTests
    {
        // The client as it obtains document 42 for the place that asks for it: its local copy C:\Echo\Report.docx.
        internal static Mock<IEchoingServiceAdapter> ObtainingReport(ObtainProcessInitializedPlace place)
        {
            var adapter = new Mock<IEchoingServiceAdapter>();
            // Matches only id 42 asked for in Normal mode from the given place with false. Calls
            // with other arguments get Moq's default answer.
            adapter.Setup(a => a.ObtainDocument(It.Is<StorageItemVersionInfo>(d => d.StorageItem.Id == "42"), ObtainDocumentMode.Normal, place, false))
                   .Returns(OperationResult.Successful(new ObtainDocumentResult
                   {
                       LocalFileName = @"C:\Echo\Report.docx",
                       Document = new DocumentInfo { Identifier = "42", Version = 3, Name = "Report", Extension = "docx", CabinetId = "C1" }
                   }));
            return adapter;
        }

        // What a worker started as the add-ins start theirs hands on for a request.
        internal static TResult Download<TRequest, TResult>(DownloadWorker<TRequest, TResult> worker, TRequest request)
            where TRequest : DownloadDocumentRequest
            where TResult : DownloadDocumentResult
        {
            // Take(1) ends after the first result, and Timeout turns a lost result into a failure
            // after 10 s instead of a hang.
            var result = worker.Take(1).Timeout(TimeSpan.FromSeconds(10)).Replay();
            // Connect subscribes before Start and Enqueue, so the Replay keeps a result that comes
            // before Wait.
            using (result.Connect())
            {
                // A single worker, as the add-ins start theirs.
                worker.Start(1);
                worker.Enqueue(request);
                // Blocks until the first result arrives. When the 10 s run out, Wait throws the
                // timeout instead.
                return result.Wait();
            }
        }

        private static DownloadDocumentResult Download(Mock<IEchoingServiceAdapter> adapter, string id)
            => Download(new DownloadWorker<DownloadDocumentRequest, DownloadDocumentResult>(
                    new ObtainDocumentAdapter(adapter.Object, Mock.Of<IExceptionLogger>()), Mock.Of<IExceptionLogger>()),
                new DownloadDocumentRequest(new StorageItemVersionInfo(new StorageItemInfo { Id = id, Identifier = id, Version = 3, Name = "Report", Extension = "docx" }),
                    ObtainProcessInitializedPlace.CompareDialog));

        [Fact]
        public void A_requested_document_comes_back_with_its_local_copy_or_as_not_downloaded()
        {
            var adapter = ObtainingReport(ObtainProcessInitializedPlace.CompareDialog);
            // Id 43 answers ConnectionIssue whatever the mode, place or flag.
            adapter.Setup(a => a.ObtainDocument(It.Is<StorageItemVersionInfo>(d => d.StorageItem.Id == "43"), It.IsAny<ObtainDocumentMode>(), It.IsAny<ObtainProcessInitializedPlace>(), It.IsAny<bool>()))
                   .Returns(new OperationResult<ObtainDocumentResult> { Status = OperationStatus.ConnectionIssue });

            var obtained = Download(adapter, "42");
            Assert.True(obtained.IsDownloaded);
            Assert.Equal(@"C:\Echo\Report.docx", obtained.LocalFileName);
            // "Report" and "docx" joined with a dot.
            Assert.Equal("Report.docx", obtained.FileName);
            // Only the obtained DocumentInfo carries C1, so this shows the result comes from the
            // client's answer and not from the request.
            Assert.Equal("C1", obtained.CabinetId);
            Assert.Equal(3, obtained.Version);

            var refused = Download(adapter, "43");
            Assert.False(refused.IsDownloaded);
            // An empty string, not null, when nothing was downloaded.
            Assert.Equal(string.Empty, refused.LocalFileName);
        }
    }
}
