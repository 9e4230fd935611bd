/*
 * Tests CallMultipartUpload with the uploader and its factory faked. The factory fake records the
 * content provider, document id and upload arguments it receives, and the uploader fake answers
 * Upload with a task supplied by the test. A successful upload must drop the version suffix from
 * the id, size the content from the temp file, turn the save flags into MultipartUploadOptions,
 * convert the returned DocumentModel, and call cleanup once. A failing upload must let the
 * exception through and call cleanup only when cleanupFailedUploads is set.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.DocumentUploaderIntegration;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Tests.ClientCommon
{
    // Jobs A4/A15: a saved file goes to the multipart uploader as a new version of its document: the content of the file,
    // the arguments of the upload from the save options, and the upload's storage cleaned up afterwards.
    public class MultipartDocumentUploaderHelperTests : IDisposable
    {
        /// <summary>
        /// The path is unique per test instance, and xUnit creates one instance per test, so no two
        /// tests share the file; Dispose deletes it.
        /// </summary>
        private readonly string filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx");
        /// <summary>
        /// These three fields are set by the factory fake when the helper asks it for an uploader,
        /// and the asserts read them afterwards.
        /// </summary>
        private IDocumentUploaderContentProvider contentProvider;
        private string documentId;
        private InitiateMultipartUploadArguments arguments;
        private readonly Fake<IDocumentUploaderCleanupService> cleanup = new Fake<IDocumentUploaderCleanupService>();

        public MultipartDocumentUploaderHelperTests()
        {
            // "memo text" is nine bytes, the length the first test expects for both the content
            // provider and TotalSize.
            File.WriteAllText(filePath, "memo text");
        }

        public void Dispose() => File.Delete(filePath);

        private MultipartDocumentUploaderHelper CreateHelper(Func<Task<OperationResult<DocumentModel>>> upload)
        {
            // Every call other than Upload on the uploader returns null.
            var uploader = new Fake<IMultipartDocumentUploader>(call => call.Method.Name == "Upload" ? upload() : null).Object;
            var factory = new Fake<IMultipartDocumentUploaderFactory>(call =>
            {
                // The factory call's arguments are read by position (1, 2 and 6), so these casts
                // depend on that method's parameter order.
                contentProvider = (IDocumentUploaderContentProvider)call.Arguments[1];
                documentId = (string)call.Arguments[2];
                arguments = (InitiateMultipartUploadArguments)call.Arguments[6];
                return uploader;
            }).Object;
            // The converter turns a DocumentModel into a StorageItemInfo whose Name is the model's
            // EnvId. This is how the first test finds "4811-1" in the result.
            var converter = new Fake<IResponseConverter<StorageItemInfo, DocumentModel>>(call =>
                new StorageItemInfo { Name = ((DocumentModel)call.Arguments[0]).EnvId }).Object;

            return new MultipartDocumentUploaderHelper(new FileInfoHelper(), factory, null, cleanup.Object, null, converter);
        }

        /// <summary>
        /// The id ends in "|1|4", which must not reach the factory (see the documentId assert).
        /// checkoutRequired, addToRecent and setOfficial are true, and they account for the three
        /// flags asserted in arguments.Options.
        /// </summary>
        private OperationResult<StorageItemInfo> Upload(MultipartDocumentUploaderHelper helper, bool cleanupFailedUploads) =>
            helper.CallMultipartUpload(":Q12:a:b:c:d:~Memo.nev|1|4", 4, null, null, addToRecent: true, persistEmailMetadata: false,
                persistLastModified: false, setOfficial: true, userId: "user-7", originalFileName: "Memo.docx", filePath: filePath,
                progressCallback: null, checkoutRequired: true, cleanupFailedUploads: cleanupFailedUploads, cleanupKey: "upload-1");

        [Fact]
        public void TheFileIsUploadedAsTheDocumentsVersionWithTheSaveOptions()
        {
            var helper = CreateHelper(() => Task.FromResult(OperationResult.Successful(new DocumentModel { EnvId = "4811-1" })));

            var result = Upload(helper, false);

            Assert.Equal("4811-1", result.Result.Name);
            Assert.Equal(":Q12:a:b:c:d:~Memo.nev", documentId);
            Assert.Equal("Memo.docx", contentProvider.SourceId);
            Assert.Equal(9, contentProvider.Length);
            Assert.Equal(9, arguments.TotalSize);
            Assert.Equal("docx", arguments.Extension);
            Assert.Equal(MultipartUploadOptions.CheckoutRequired | MultipartUploadOptions.AddToRecent | MultipartUploadOptions.Official, arguments.Options);
            // Cleanup runs once even when the upload succeeds.
            Assert.Equal(new[] { "Cleanup" }, cleanup.Calls);
        }

        [Fact]
        public void AFailedUploadIsCleanedUpOnlyWhenAsked()
        {
            // The delegate throws inside the proxied Upload call before any task exists, so the
            // exception leaves the helper synchronously.
            var helper = CreateHelper(() => throw new IOException("connection lost"));

            // The same helper and cleanup fake serve both calls. The single "Cleanup" entry
            // asserted after the second call therefore shows that the first call recorded none.
            Assert.Throws<IOException>(() => Upload(helper, false));
            Assert.Empty(cleanup.Calls);

            Assert.Throws<IOException>(() => Upload(helper, true));
            Assert.Equal(new[] { "Cleanup" }, cleanup.Calls);
        }
    }
}
