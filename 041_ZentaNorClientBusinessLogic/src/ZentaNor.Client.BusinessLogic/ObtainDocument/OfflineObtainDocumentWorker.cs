/*
 * Fetches documents or their attachments offline as a producer-consumer worker, pairing each
 * fetched result with the request that asked for it. DoWork records each request in a shared
 * in-progress list, then picks the document or attachment path by the request's mode. Both paths
 * call the echoing process and return the result together with its request. On failure they log
 * the exception and return null. Both remove the request from the in-progress list when they
 * finish, whether or not the call succeeded.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ObtainDocumentWorkerRequest = ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.BusinessLogic;

public class OfflineObtainDocumentWorker : ProducerConsumerBase<ObtainDocumentWorkerRequest, ObtainDocumentWorkerResult<OfflineObtainDocumentResult>>
{
    private readonly IEchoingProcess echoing;
    private readonly IExceptionLogger exceptionLogger;
    /// <summary>
    /// Requests currently being worked on; every access locks on the list itself because
    /// List&lt;T&gt; is not thread-safe.
    /// </summary>
    private readonly List<ObtainDocumentWorkerRequest> processingRequests;
    
    public OfflineObtainDocumentWorker(IEchoingProcess echoing, IExceptionLogger exceptionLogger)
    {
        this.echoing = echoing;
        this.exceptionLogger = exceptionLogger;
        processingRequests = new List<ObtainDocumentWorkerRequest>();
    }

    protected override ObtainDocumentWorkerResult<OfflineObtainDocumentResult> DoWork(ObtainDocumentWorkerRequest request)
    {
        lock (processingRequests)
        {
            processingRequests.Add(request);
        }

        // Every mode that is not the attachment mode takes the full-document path.
        if (!ObtainDocumentModeHelper.IsObtainNdAttachmentMode(request.Mode))
        {
            return ObtainDocument(request);
        }

        return ObtainAttachment(request);
    }

    private ObtainDocumentWorkerResult<OfflineObtainDocumentResult> ObtainDocument(ObtainDocumentWorkerRequest request)
    {
        try
        {
            OperationResult<OfflineObtainDocumentResult> documentResult = echoing.ObtainDocumentOffline(request.Id, request.Version, request.Mode, request.IsPrintRequest);
            return new ObtainDocumentWorkerResult<OfflineObtainDocumentResult>
            {
                Request = request,
                DocumentResult = documentResult
            };
        }
        catch (Exception ex)
        {
            // Exceptions are not rethrown: the consumer gets null instead of a result, so callers
            // must handle a null return.
            exceptionLogger.Handle(ex);
            return null;
        }
        finally
        {
            // Runs on success and on failure, so the entry added in DoWork never outlives its
            // call.
            lock (processingRequests)
            {
                processingRequests.Remove(request);
            }
        }
    }

    private ObtainDocumentWorkerResult<OfflineObtainDocumentResult> ObtainAttachment(ObtainDocumentWorkerRequest request)
    {
        try
        {
            // Only AttachmentInfo is used here; the request's Id, Version, Mode and IsPrintRequest
            // are not passed on.
            OperationResult<OfflineObtainDocumentResult> documentResult = echoing.ObtainDocumentAttachmentOffline(request.AttachmentInfo);
            return new ObtainDocumentWorkerResult<OfflineObtainDocumentResult>
            {
                Request = request,
                DocumentResult = documentResult
            };
        }
        catch (Exception ex)
        {
            exceptionLogger.Handle(ex);
            return null;
        }
        finally
        {
            lock (processingRequests)
            {
                processingRequests.Remove(request);
            }
        }
    }
}
