/*
 * Takes every non-null result from the offline obtain worker from the moment the consumer is
 * constructed, and decides for each one whether to bring an open copy forward, open it, or report
 * a failure. For a successful result, the request mode picks either the attachment path or the
 * local file path. Copies that are already open are routed by the kind of request; all others go
 * to DoOpen. Every path releases the request's Office application, closing it first on failure,
 * and then runs the request's finished callbacks. The API callback fills whichever result holders
 * the request carries and raises its handlers asynchronously when asked to.
 */
using System.Reactive.Linq;
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client
{
    /// <summary>
    /// Opens the echo copies that the offline obtain worker hands on while the client works offline: a copy that is open
    /// already is brought to the front, else it is printed, handed to the API caller or opened, read-only when the request
    /// asks for it; a copy that cannot be had offline is reported to the API caller as not opened.
    /// </summary>
    public class OfflineObtainDocumentResultConsumer : BaseObtainDocumentResultConsumer<OfflineObtainDocumentResult>
    {
        private readonly AsyncEventHelper asyncEventHelper;
        private readonly IEchoingDataAdapter echoingDataAdapter;

        public OfflineObtainDocumentResultConsumer(IProcessesHelper processHelper, IMessageProvider messageProvider, IFileInfoHelper fileHelper,
            OfflineObtainDocumentWorker offlineObtainDocumentWorker, IExceptionLogger exceptionLogger, IDocumentStarter documentStarter,
            IFileCacheManager fileCacheManager, AsyncEventHelper asyncEventHelper, IEventStream eventStream, IEchoingProcess echoing,
            IDocumentStatusesAdapter documentStatusesAdapter, IUserAdapter userAdapter, IMarshalWrapper marshalWrapper,
            IMsOfficeApplicationManager msOfficeApplicationManager, IEchoingDataAdapter echoingDataAdapter)
            : base(processHelper, messageProvider, documentStarter, eventStream, fileHelper, fileCacheManager, exceptionLogger, echoing, documentStatusesAdapter, userAdapter, marshalWrapper, msOfficeApplicationManager, echoingDataAdapter)
        {
            this.asyncEventHelper = asyncEventHelper;
            this.echoingDataAdapter = echoingDataAdapter;
            // SubscribeSafe is given ExceptionLogger as the error handler for this subscription.
            offlineObtainDocumentWorker.Where(result => result != null).SubscribeSafe(ProcessObtainResult, ExceptionLogger);
        }

        public override void ProcessObtainResult(ObtainDocumentWorkerResult<OfflineObtainDocumentResult> result)
        {
            var request = result.Request;
            var documentResult = result.DocumentResult;
            if (documentResult.IsSuccessful && documentResult.HasResult)
            {
                var obtained = documentResult.Result;
                // Both attachment modes take the attachment's file path; every other mode takes
                // the local copy of the document.
                var filePath = request.Mode.IsAttachmentMode() || request.Mode.IsObtainNdAttachmentMode() ? obtained.AttachmentFilePath : obtained.LocalFileName;
                // A print request for a copy that is already open still goes to DoOpen, so the
                // copy is printed rather than only brought forward.
                if (obtained.Warning == ObtainDocumentWarning.AlreadyOpened && !request.IsPrintRequest)
                {
                    if (request.IsApiRequest)
                    {
                        // API callers are told that the copy is already loaded, with read-only
                        // reported as false.
                        RaiseApiCallback(result, filePath, ExtensibilityResult.AlreadyLoaded, false);
                    }
                    else if (request.AttachmentInfo != null)
                    {
                        HandleOpenedAttachment(result);
                    }
                    else
                    {
                        HandleOpenedDocument(result, obtained.Id, obtained.Version, obtained.Name, obtained.Extension);
                    }
                }
                else
                {
                    // Only ObtainDocumentMode.ReadOnly opens the copy read-only; every other mode
                    // opens it writable.
                    DoOpen(result, request.Mode == ObtainDocumentMode.ReadOnly, filePath);
                }

                MsOfficeApplicationManager.ReleaseMsApplication(request.MsOfficeApplicationInfo);
            }
            else
            {
                // This branch covers both a failed result and a successful result without a value.
                // The Office application is closed before it is released, and the API caller gets
                // FailedToOpen with no path.
                MsOfficeApplicationManager.CloseMsOfficeApplication(request.MsOfficeApplicationInfo);
                MsOfficeApplicationManager.ReleaseMsApplication(request.MsOfficeApplicationInfo);
                RaiseApiCallback(result, null, ExtensibilityResult.FailedToOpen, false);
            }

            // Runs on success and on failure alike.
            RaiseObtainFinishedCallback(result);
        }

        protected override void RaiseApiCallback(ObtainDocumentWorkerResult<OfflineObtainDocumentResult> result, string filePath, ExtensibilityResult extensibilityResult, bool? shouldOpenReadOnly)
        {
            var attachmentInfo = result.Request.AttachmentInfo?.ToExtensibilityDocumentAttachmentInfo();
            // Document info is looked up in the echoing data by local file name only for a
            // document with a path; attachments and calls without a path get null.
            var documentInfo = result.Request.AttachmentInfo != null || filePath == null ? null : echoingDataAdapter.ReadByLocalFileName(filePath)?.ToExtensibilityDocumentInfo();
            var documentType = result.Request.Mode.IsObtainNdAttachmentMode() ? DocumentType.Attachment : DocumentType.Document;

            // Each result holder is filled only when it is present, and a null shouldOpenReadOnly
            // becomes false.
            result.Request.ApiCallBacksData?.OpenDocumentResult?.InitializeResult(extensibilityResult, filePath, documentInfo, shouldOpenReadOnly.GetValueOrDefault());
            result.Request.ApiCallBacksData?.OpenDocumentOrAttachmentResult?.InitializeResult(extensibilityResult, filePath, documentType, documentInfo, attachmentInfo, shouldOpenReadOnly.GetValueOrDefault());

            if (result.Request.ApiCallBacksData?.RaiseEvent ?? false)
            {
                // Each handler is copied to a local, and the condition delegate given to
                // RaiseAsyncEvent checks it for null; the two events are raised independently.
                var processDocumentHandler = result.Request.ApiCallBacksData.ProcessDocumentHandler;
                asyncEventHelper.RaiseAsyncEvent(() => processDocumentHandler != null,
                    () => processDocumentHandler(this, new ProcessDocumentEventArg(extensibilityResult, filePath, documentInfo, shouldOpenReadOnly.GetValueOrDefault())));

                var processDocumentOrAttachmentHandler = result.Request.ApiCallBacksData.ProcessDocumentOrAttachmentHandler;
                asyncEventHelper.RaiseAsyncEvent(() => processDocumentOrAttachmentHandler != null,
                    () => processDocumentOrAttachmentHandler(this, new ProcessDocumentOrAttachmentEventArg(extensibilityResult, filePath, documentType, documentInfo, attachmentInfo,
                        shouldOpenReadOnly.GetValueOrDefault())));
            }
        }

        protected override void RaiseObtainFinishedCallback(ObtainDocumentWorkerResult<OfflineObtainDocumentResult> result)
        {
            // The callbacks run synchronously in list order; a null request or a null list does
            // nothing.
            result.Request?.ObtainDocumentFinishedCallBacks?.ForEach(i => i());
        }
    }
}
