/*
 * Fetches a document through the echoing service adapter and maps the outcome to a
 * DownloadDocumentResult. Any failure, whether a null conversion or an exception, yields a
 * fallback result built from the request itself.
 */
using System;
using ZentaNor.Client.AddIn.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.AddIn
{
    public class ObtainDocumentAdapter : IObtainDocumentAdapter<DownloadDocumentRequest,DownloadDocumentResult>
    {
        private readonly IEchoingServiceAdapter adapter;
        private readonly IExceptionLogger logger;

        public ObtainDocumentAdapter(IEchoingServiceAdapter adapter, IExceptionLogger logger)
        {
            this.adapter = adapter;
            this.logger = logger;
        }

        public DownloadDocumentResult ProcessRequest(DownloadDocumentRequest request)
        {
            // The fallback keeps the request's identifier, version number and label, with empty
            // file names and all flags false. Because it is built before the try, request.Document
            // and its StorageItem must be non-null, or the exception escapes to the caller.
            var errorResult = new DownloadDocumentResult(request.Document.StorageItem.Identifier,
                                String.Empty,
                                String.Empty, null, request.Document.VersionNumber,
                                false, false, false, null, request.Document.VersionLabel);
            try
            {
                var getResult = adapter.ObtainDocument(request.Document, request.ObtainDocumentMode,
                    request.ObtainProcessInitializedPlace, request.IsCreatedFormIndependentProcess);
                
                var result = getResult.ToResult<ObtainDocumentResult>();

                // Both warning flags come from the single Warning value, so at most one of them is
                // true.
                return result != null 
                    ? new DownloadDocumentResult(result.Document.Identifier, result.Document.FileName, 
                        result.LocalFileName, result.Document.CabinetId, result.Document.Version, 
                                                result.Warning == ObtainDocumentWarning.VersionObtainedIsNotTheMostActual,
                                                result.Warning == ObtainDocumentWarning.OriginalFileSavedHasBeenSent, 
                                                isDownloaded: true, null,result.Document.VersionLabel)
                    : errorResult;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into the fallback result rather than rethrown.
                logger.Log(ex, true, false);
                
                return errorResult;
            }
        }
    }
}
