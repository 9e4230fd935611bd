/*
 * Checks the attachment download path: a DownloadWorker runs an ObtainDocumentToAttachAdapter,
 * which wraps an ObtainDocumentAdapter; both sit on the adapter from
 * DownloadWorkerTests.ObtainingReport, and a file explorer mock supplies the version name. A
 * request for document 42, version 3, with one e-mail as owner is downloaded, and the result must
 * carry the local copy, version name, owners and metadata of the request.
 */
using Moq;
using Xunit;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.OutlookAddIn;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Tests.OfficeAddIns;

namespace ZentaNor.Tests.Outlook
{
    // Job B3: a document chosen to be attached from ZentaNor is obtained through the client, by the add-in's download
    // worker, for the e-mails that asked for it, with its version's name; its local copy is marked as used.
    public class AttachFromZentaNorTests
    {
        [Fact]
        public void A_document_to_attach_comes_back_with_its_local_copy_for_the_emails_that_asked_for_it()
        {
            // Built for the Outlook attach dialog as the place the obtain starts; the local path
            // C:\Echo\Report.docx asserted below comes from this adapter.
            var adapter = DownloadWorkerTests.ObtainingReport(ObtainProcessInitializedPlace.OutlookAttachDialog);
            var explorer = new Mock<INdFileExplorerAdapter>();
            // Answers only for id "42", version 3 and false, so the version name "Final" reaches
            // the result only if the adapter asks for exactly that version.
            explorer.Setup(e => e.GetVersionInfo("42", 3, false)).Returns(OperationResult.Successful(new NdVersionInformation { VersionName = "Final" }));
            var logger = Mock.Of<IExceptionLogger>();
            var worker = new DownloadWorker<DownloadDocumentToAttachRequest, DownloadDocumentToAttachResult>(
                new ObtainDocumentToAttachAdapter(new ObtainDocumentAdapter(adapter.Object, logger), adapter.Object, explorer.Object, logger), logger);

            var email = Mock.Of<IAttachmentsContainer>();
            // Id and Identifier are both "42", the id the explorer setup and the metadata use.
            var request = new DownloadDocumentToAttachRequest(new StorageItemVersionInfo(new StorageItemInfo { Id = "42", Identifier = "42", Version = 3, Name = "Report", Extension = "docx" }))
            {
                EmailNdAttachmentMetaData = new EmailNdAttachmentMetaData("42")
            };
            request.Owners.Add(email);

            // Runs the request through the worker and returns its result.
            var attached = DownloadWorkerTests.Download(worker, request);
            Assert.True(attached.IsDownloaded);
            Assert.Equal(@"C:\Echo\Report.docx", attached.LocalFileName);
            Assert.Equal("Final", attached.VersionName);
            // The result's owners must be the very e-mail that asked for the document, and no
            // other.
            Assert.Same(email, Assert.Single(attached.Owners));
            Assert.Same(request.EmailNdAttachmentMetaData, attached.EmailNdAttachmentMetaData);
            // The local copy is marked as accessed, with any tick value.
            adapter.Verify(a => a.UpdateAccessedTimeTicks(@"C:\Echo\Report.docx", It.IsAny<long>()));
        }
    }
}
