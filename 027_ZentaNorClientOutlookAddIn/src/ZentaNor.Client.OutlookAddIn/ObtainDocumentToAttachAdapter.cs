/*
 * Fetches a document or an email attachment to a local file for attaching, and wraps the outcome
 * in a DownloadDocumentToAttachResult. Requests with a Document go through the inner download
 * adapter, after which the file's access time is recorded and a version name is looked up.
 * Requests without one obtain the attachment through the echoing service. A null result, an empty
 * path or any exception all return a result with an empty file name and path.
 */
using System;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.AddIn.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.OutlookAddIn.InspectorWrappers;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.OutlookAddIn
{
    public class ObtainDocumentToAttachAdapter : IObtainDocumentAdapter<DownloadDocumentToAttachRequest, DownloadDocumentToAttachResult>
    {
        private readonly IObtainDocumentAdapter<DownloadDocumentRequest, DownloadDocumentResult> obtainDocumentAdapter;
        private readonly IEchoingServiceAdapter adapter;
        private readonly IExceptionLogger logger;
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;

        public ObtainDocumentToAttachAdapter(
            IObtainDocumentAdapter<DownloadDocumentRequest, DownloadDocumentResult> obtainDocumentAdapter,
            IEchoingServiceAdapter adapter,
            INdFileExplorerAdapter ndFileExplorerAdapter,
            IExceptionLogger logger)
        {
            this.obtainDocumentAdapter = obtainDocumentAdapter;
            this.adapter = adapter;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.logger = logger;
        }

        public DownloadDocumentToAttachResult ProcessRequest(DownloadDocumentToAttachRequest request)
        {           
            // Built before the try so that each failure path can return it; the null-conditional
            // reads keep it buildable when Document is null.
            var errorResult = new DownloadDocumentToAttachResult(request.Owners, request.Document?.StorageItem.Identifier, string.Empty, string.Empty, request.EmailNdAttachmentMetaData, versionNumber: request.Document?.VersionNumber, versionLabel: request.Document?.VersionLabel);
            try
            {
                if (request.Document != null)
                {
                    var result = obtainDocumentAdapter.ProcessRequest(request);
                    if (result != null)
                    {
                        adapter.UpdateAccessedTimeTicks(result.LocalFileName, DateTime.UtcNow.Ticks);
                        // The request's version number wins; when it is null the downloaded
                        // result's Version is used, and if that is null too, Value throws and the
                        // catch returns errorResult.
                        result.VersionName = ndFileExplorerAdapter.GetVersionInfo(request.Document?.StorageItem.Identifier, request.Document?.VersionNumber ?? result.Version.Value)?.Result?.VersionName;
                        return new DownloadDocumentToAttachResult(request.Owners, result, request.EmailNdAttachmentMetaData);
                    }
                }
                else
                {
                    var localFilePath = adapter.ObtainDocumentAttachment(request.Attachment).ToResult()
                        .AttachmentFilePath;
                    // An empty path means nothing was obtained, so control falls through to
                    // errorResult.
                    if (!string.IsNullOrEmpty(localFilePath))
                    {
                        return new DownloadDocumentToAttachResult(request.Owners, request.Attachment?.StorageItem.Id,
                            request.Attachment?.FileName, localFilePath, request.EmailNdAttachmentMetaData);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Log(e);
            }

            return errorResult;
        }
    }
}
