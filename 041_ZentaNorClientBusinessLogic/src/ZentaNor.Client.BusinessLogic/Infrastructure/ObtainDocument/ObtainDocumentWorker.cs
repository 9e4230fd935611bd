/*
 * Obtains documents or attachments through the echoing process as a producer-consumer worker,
 * merging duplicate requests instead of fetching twice. Enqueue checks requests being worked on
 * (processingRequests) and requests still queued, and folds a match into the existing request.
 * DoWork records the request as in progress and routes it by mode to ObtainDocument or
 * ObtainAttachment. Each path removes the request from processingRequests when it ends. On an
 * exception, each path fires the finished and API callbacks, logs the exception and returns null.
 * In attachment modes, a fetched document is copied to a unique attachment file and may get an
 * unofficial version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ObtainDocumentWorkerRequest = ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Models;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.BusinessLogic
{
    /// <summary>
    /// Consumes ObtainDocumentWorkerRequest items and produces ObtainDocumentWorkerResult values
    /// holding the request and the echoing result.
    /// </summary>
    public class ObtainDocumentWorker : ProducerConsumerBase<ObtainDocumentWorkerRequest, ObtainDocumentWorkerResult<ObtainDocumentResult>>
    {
        #region Fields
        private readonly IEchoingProcess echoing;
        private readonly IExceptionLogger exceptionLogger;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IMsOfficeApplicationManager msOfficeApplicationManager;
        /// <summary>
        /// Requests currently inside DoWork, locked on itself; Enqueue reads it to spot duplicates
        /// of work already running.
        /// </summary>
        private readonly List<ObtainDocumentWorkerRequest> processingRequests;
        private readonly AsyncEventHelper asyncEventHelper;
        #endregion Fields

        #region Constructor
        public ObtainDocumentWorker(IEchoingProcess echoing, IExceptionLogger exceptionLogger, ITaskFactoryHelper taskFactoryHelper, IMsOfficeApplicationManager msOfficeApplicationManager, AsyncEventHelper asyncEventHelper)
        {
            this.echoing = echoing;
            this.exceptionLogger = exceptionLogger;
            this.asyncEventHelper = asyncEventHelper;
            this.taskFactoryHelper = taskFactoryHelper;
            this.msOfficeApplicationManager = msOfficeApplicationManager;
            this.processingRequests = new List<ObtainDocumentWorkerRequest>();
        }
        #endregion Constructor

        #region Queuing
        public override void Enqueue(ObtainDocumentWorkerRequest request)
        {
            // When the worker no longer accepts work, the request is dropped without running its
            // callbacks.
            if (!CanEnqueue)
                return;

            // check if a similar document is already being processed or being queued
            ObtainDocumentWorkerRequest matchingRequest;
            lock (processingRequests)
            {
                // In-progress requests are searched before queued ones, using the new request's
                // AreEqual as the predicate, so the first match wins.
                matchingRequest = processingRequests.FirstOrDefault(request.AreEqual) ?? Queue.FirstOrDefault(request.AreEqual);
            }
            // no similar document found. Queue the new request
            if (matchingRequest == null)
            {
                base.Enqueue(request);
                return;
            } // Duplicate request. increase print count
            else if (matchingRequest.IsPrintRequest)
            {
                // Only print requests count copies. For example, two equal print requests leave
                // one request whose PrintCopiesCount has risen by one. Equal non-print requests
                // just share callbacks.
                matchingRequest.PrintCopiesCount++;
            }
            // merge callbacks
            if (request.ObtainDocumentFinishedCallBacks != null)
            {
                // The list is created on demand so the duplicate's callbacks are kept even when
                // the surviving request had none.
                matchingRequest.ObtainDocumentFinishedCallBacks = matchingRequest.ObtainDocumentFinishedCallBacks ??
                                                                  new List<Action>();
                matchingRequest.ObtainDocumentFinishedCallBacks.AddRange(request.ObtainDocumentFinishedCallBacks);
            }
        }

        protected void RaiseObtainFinishedCallback(ObtainDocumentWorkerRequest request)
        {
            // Does nothing for a null request or a null callback list; callbacks run synchronously
            // in the order they were added.
            request?.ObtainDocumentFinishedCallBacks?.ForEach(i => i());
        }
        #endregion Queuing

        #region DoWork

        #region Main
        protected override ObtainDocumentWorkerResult<ObtainDocumentResult> DoWork(ObtainDocumentWorkerRequest request)
        {
            lock (processingRequests)
            {
                // Registered before any work starts so a concurrent Enqueue can merge into it;
                // both obtain paths remove it again in their finally blocks.
                processingRequests.Add(request);
            }

            // Only Nd attachment modes go to ObtainAttachment; every other mode, including
            // attachment modes that copy a document, goes to ObtainDocument.
            if (!ObtainDocumentModeHelper.IsObtainNdAttachmentMode(request.Mode))
            {
                return ObtainDocument(request);
            }
            return ObtainAttachment(request);

        }
        #endregion Main

        private ObtainDocumentWorkerResult<ObtainDocumentResult> ObtainDocument(ObtainDocumentWorkerRequest request)
        {
            try
            {
                // In attachment modes the echoing call uses OpenDocument, while request.Mode stays
                // unchanged for the attachment check after the fetch.
                var mode = ObtainDocumentModeHelper.IsAttachmentMode(request.Mode) ? ObtainDocumentMode.OpenDocument : request.Mode;

                // The Office application lookup runs as a separate task so it can overlap the
                // document fetch. API requests get null, and an application already set on the
                // request is reused.
                var getMsOfficeAppTask = this.taskFactoryHelper.StartNew(() =>
                {
                    if (request.IsApiRequest) return null;
                    return request.MsOfficeApplicationInfo ?? this.msOfficeApplicationManager.GetMsOfficeApplicationForDocument(request.Extension);
                });

                var documentResult = echoing.ObtainDocument(request.Id, request.Version, mode,
                                                                                  request.ObtainProcessInitializedPlace, request.OpenAsNewVersionInfo,
                                                                                  request.AddToRecent, false, request.IsObtainingFormIndependentProcess, request.ClearRecordsInActivityCenterIfDocumentOrVersionIsDeleted, request.IsPrintRequest);

                // Blocks until the lookup finishes so its Result can be stored on the request
                // alongside the fetched document.
                getMsOfficeAppTask.Wait();
                request.MsOfficeApplicationInfo = getMsOfficeAppTask.Result;

                // The copy runs only when echoing returned a result and the caller asked for an
                // attachment mode.
                if (documentResult.HasResult && ObtainDocumentModeHelper.IsAttachmentMode(request.Mode))
                {
                    CopyDocumentToAttachments(documentResult.Result, request);
                }

                return new ObtainDocumentWorkerResult<ObtainDocumentResult>()
                {
                    Request = request,
                    DocumentResult = documentResult
                };
            }
            catch (Exception ex)
            {
                // Callbacks still fire on failure so merged waiters are notified; the API side
                // receives EmptyResult.
                RaiseObtainFinishedCallback(request);
                RaiseApiCallback(request);
                exceptionLogger.Handle(ex);
                return null;
            }
            finally
            {
                lock (processingRequests)
                {
                    // Runs on success and failure alike, so a later equal request is queued anew
                    // instead of merging into finished work.
                    processingRequests.Remove(request);
                }
            }
        }

        private ObtainDocumentWorkerResult<ObtainDocumentResult> ObtainAttachment(ObtainDocumentWorkerRequest request)
        {
            try
            {
                var documentResult = echoing.ObtainDocumentAttachment(request.AttachmentInfo, true);
                // The Windows Explorer selection mode keeps the downloaded path. Other modes copy
                // it to a unique attachment file, opened only for DownloadAndOpenNdAttachment.
                if (documentResult.HasResult && request.Mode != ObtainDocumentMode.SelectForNdAttachment_WindowsExplorer)
                {
                    documentResult.Result.AttachmentFilePath = echoing.CreateUniqueAttachment(request.AttachmentInfo.FileName,
                                                                                              documentResult.Result.AttachmentFilePath, request.Mode == ObtainDocumentMode.DownloadAndOpenNdAttachment, false, null, request.AttachmentFolder);
                }

                return new ObtainDocumentWorkerResult<ObtainDocumentResult>()
                {
                    Request = request,
                    DocumentResult = documentResult
                };

            }
            catch (Exception ex)
            {
                RaiseObtainFinishedCallback(request);
                RaiseApiCallback(request);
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

        /// <summary>
        /// Reports a failed obtain to API callers. It fills both result holders with EmptyResult
        /// and no data. If RaiseEvent is set, it raises both process events asynchronously.
        /// </summary>
        private void RaiseApiCallback(ObtainDocumentWorkerRequest request)
        {
            var documentType = ObtainDocumentModeHelper.IsObtainNdAttachmentMode(request.Mode)
                          ? DocumentType.Attachment : DocumentType.Document;
            // Counts as an online open only when the mode is exactly OpenDocument.
            var isOnlineOpen = request.Mode == ObtainDocumentMode.OpenDocument;

            request.ApiCallBacksData?.OpenDocumentResult.InitializeResult(ExtensibilityResult.EmptyResult, null, null,
                                                   isOnlineOpen);

            request.ApiCallBacksData?.OpenDocumentOrAttachmentResult?.InitializeResult(ExtensibilityResult.EmptyResult,
                                                      null, documentType, null, null,
                                                      isOnlineOpen);

            if (request.ApiCallBacksData?.RaiseEvent ?? false)
            {
                var eventArg = new ProcessDocumentEventArg(ExtensibilityResult.EmptyResult, null, null, isOnlineOpen);
                // The first lambda tells the helper whether a handler is attached; the second
                // invokes it with the event argument built above.
                this.asyncEventHelper.RaiseAsyncEvent(
                    () => request.ApiCallBacksData?.ProcessDocumentHandler != null,
                    () => request.ApiCallBacksData?.ProcessDocumentHandler(this, eventArg));

                var eventArg2 = new ProcessDocumentOrAttachmentEventArg(ExtensibilityResult.EmptyResult,
                                                                        null, documentType, null, null, isOnlineOpen);
                this.asyncEventHelper.RaiseAsyncEvent(
                    () => request.ApiCallBacksData?.ProcessDocumentOrAttachmentHandler != null,
                        () => request.ApiCallBacksData?.ProcessDocumentOrAttachmentHandler(this, eventArg2));
            }
        }
        #endregion DoWork

        #region ObtainedSourceDocument

        /// <summary>
        /// Turns a fetched source document into an attachment file. It can also create an
        /// unofficial version of it and then rename the file to carry the new version label.
        /// </summary>
        private void CopyDocumentToAttachments(ObtainDocumentResult obtainSourceDocumentResult, ObtainDocumentWorkerRequest request)
        {
            var isForPreview = request.Mode == ObtainDocumentMode.SelectForNdAttachment_PreviewOnWebViewForm;
            // The attachment is opened unless the fetch warned that the document is read-only.
            var openDocument = obtainSourceDocumentResult.Warning != ObtainDocumentWarning.DocumentIsReadOnly;
            // A null label keeps the version number out of the file name and later skips the
            // rename.
            var versionLabel = request.AddVersionNumberToFileName ? request.VersionLabel : null;
            // Replaces the stored name's extension with the document's, e.g. "report.tmp" with
            // "docx" gives "report.docx".
            var fileName = System.IO.Path.ChangeExtension(obtainSourceDocumentResult.Document.FileName,
                                                      obtainSourceDocumentResult.Document.Extension);
            obtainSourceDocumentResult.AttachmentFilePath = echoing.CreateUniqueAttachment(fileName,
                                                         obtainSourceDocumentResult.LocalFileName,
                                                                                           isForPreview,
                                                                                           openDocument,
                                                                                           versionLabel, request.AttachmentFolder);

            if (request.CreateVersionForAttachment)
            {
                var createVersionResult = this.echoing.CreateUnofficialVersionForAttachment(obtainSourceDocumentResult.Document, obtainSourceDocumentResult.AttachmentFilePath);
                // When no version is created, a warning is set and the method returns, leaving the
                // attachment file as created and the Document fields unchanged.
                if (!createVersionResult.HasResult)
                {
                    obtainSourceDocumentResult.Warning = ObtainDocumentWarning.CreateAttachmentToVersionOfFileCopyForEdit;
                    return;
                }
                // Copies the new version's metadata onto the result's Document so callers see the
                // created version.
                obtainSourceDocumentResult.Document.Extension = createVersionResult.Result.Extension;
                obtainSourceDocumentResult.Document.Version = createVersionResult.Result.Version;
                obtainSourceDocumentResult.Document.LastModified = createVersionResult.Result.LastModified;
                obtainSourceDocumentResult.Document.VersionLabel = createVersionResult.Result.VersionLabel;
                // The rename happens only when the file name was given a version label, so the
                // name shows the new label instead of the old one.
                if (versionLabel != null)
                {
                    var newAttachmentFilePath = echoing.RenameAttachment(
                        obtainSourceDocumentResult.AttachmentFilePath,
                        obtainSourceDocumentResult.Document.FileName,
                        createVersionResult.Result.VersionLabel, request.AttachmentFolder);

                    // A blank rename result keeps the earlier attachment path.
                    if (!string.IsNullOrWhiteSpace(newAttachmentFilePath))
                    {
                        obtainSourceDocumentResult.AttachmentFilePath = newAttachmentFilePath;
                    }

                }
            }
            
        }
        #endregion ObtainedSourceDocument
    }
}
