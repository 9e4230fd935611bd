/*
 * Uploads local files as new versions of existing documents on a background task and reports the
 * outcome through events and through a result object that callers can poll.
 * UploadDocumentsNewVersion resets the stored result and authenticates. It then walks each
 * request: it validates the path and id, looks up the target, runs a DLP copy check when the local
 * file came from a different document, saves through the echoing service, and hands the saved
 * result to an import command and its executor. Failures are added to a shared result collection.
 * A final aggregate event and InitializeResult on the stored result close the batch.
 */
namespace ZentaNor.Client.Extensibility
{
    using System;
    using System.IO;
    using System.Reflection;
    using ZentaNor.Client.COM;
    using ZentaNor.Client.COM.Enums;
    using ZentaNor.Client.COM.Helpers;
    using ZentaNor.Client.COM.Interfaces;
    using ZentaNor.Client.COM.Models;
    using ZentaNor.Client.Common.AfterSaveCommands.Executor;
    using ZentaNor.Client.Common.AfterSaveCommands;
    using ZentaNor.Client.Common.Contracts;
    using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
    using ZentaNor.Client.Common.Contracts.Infrastructure;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Contracts.Models;
    using ZentaNor.Client.Common.Helpers;
    using ZentaNor.Client.Common.Infrastructure;
    using ZentaNor.Client.Extensibility.Helpers;
    using ZentaNor.Decorators.Contract;
    using ZentaNor.Decorators.Contract.DecoratorFactories;
    using ZentaNor.Rest.Contracts.Models;
    using ZentaNor.Rest.Contracts.Enums.V2;
    using ZentaNor.Rest.Contracts.Enums;
    using DocumentInfo = ZentaNor.Client.Common.Contracts.Models.DocumentInfo;
    using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;
    using DlpRules = ZentaNor.Rest.Contracts.Enums.V2.DlpRules;

    /// <summary>
    /// Derives from AutorizationContextBase, which supplies TryAuthenticate,
    /// SetAuthorizationContext and the SupportedFeaturesInfo used by the DLP failure path.
    /// </summary>
    public class ExtensibilityServiceProxy6 : Common.Contracts.AutorizationContextBase, IExtensibilityServiceProxy6
    {
        private readonly AsyncEventHelper asyncEventHelper;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IZentaNorAdapter zentaNorAdapter;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly CommandExecutorHelper commandExecutorHelper;
        private readonly IDlpRuleChecker dlpRuleChecker;
        /// <summary>
        /// Kept here as well as being passed to the base constructor, because the failure-reason
        /// mapping asks it whether the client is offline.
        /// </summary>
        private readonly IOfflineModeManager offlineModeManager;

        public ExtensibilityServiceProxy6(
            AsyncEventHelper asyncEventHelper,
            ITaskFactoryHelper taskFactoryHelper,
            IExceptionLogger exceptionLogger,
            IZentaNorAdapter zentaNorAdapter,
            IEchoingServiceAdapter echoingServiceAdapter,
            IDlpRuleChecker dlpRuleChecker,
            CommandExecutorHelper commandExecutorHelper,
            IOfflineModeManager offlineModeManager)
            : base(offlineModeManager)
        {
            this.asyncEventHelper = asyncEventHelper;
            this.taskFactoryHelper = taskFactoryHelper;
            this.exceptionLogger = exceptionLogger;
            this.zentaNorAdapter = zentaNorAdapter;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.dlpRuleChecker = dlpRuleChecker;
            this.commandExecutorHelper = commandExecutorHelper;
            this.offlineModeManager = offlineModeManager;
        }

        /// <summary>
        /// Raised per document on the failure paths through
        /// RaiseDocumentNewVersionUploadFinishedEvent, and from the import command callback on the
        /// successful save path.
        /// </summary>
        public event DocumentNewVersionUploadFinishedHandler DocumentNewVersionUploadFinishedEvent;

        /// <summary>
        /// Raised once per batch: after every request has been processed, or when authentication or
        /// the background task itself fails.
        /// </summary>
        public event DocumentsNewVersionUploadFinishedHandler DocumentsNewVersionUploadFinishedEvent;

        /// <summary>
        /// Static, so one decorator is created lazily on first use and shared by every proxy
        /// instance.
        /// </summary>
        private static Lazy<IExtensibilityJournalDecorator> IExtensibilityJournalDecorator =
            new Lazy<IExtensibilityJournalDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>);
        /// <summary>
        /// Replaced at the start of each upload call, so polling reflects the most recent call;
        /// null until the first upload.
        /// </summary>
        private IDocumentsNewVersionUploadFinishedResult documentsNewVersionUploadFinishedResult;

        /// <summary>
        /// Returns null before any upload was started. Afterwards it returns the object that
        /// RaiseDocumentsNewVersionUploadFinishedEvent fills in when the batch ends, so while a
        /// batch is running the caller gets an object not yet initialized.
        /// </summary>
        [JournalMethod]
        public IDocumentsNewVersionUploadFinishedResult CheckDocumentsNewVersionUploadResult()
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[0]
            });
            return this.documentsNewVersionUploadFinishedResult;
        }

        [JournalMethod]
        public void UploadDocumentsNewVersion(IDocumentsNewVersionUploadDto documentsUploadDto, bool raiseEvent = true)
        {
            // Records both arguments, so the journal shows the batch and whether events were
            // requested.
            IExtensibilityJournalDecorator.Value.OnEntry(new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { documentsUploadDto, raiseEvent }
            });

            // Created before the task starts, so a poll made right after this call returns the new
            // object and not the previous batch's result.
            this.documentsNewVersionUploadFinishedResult = new DocumentsNewVersionUploadFinishedResult();
            // The first delegate does the batch. The error callback logs the exception and reports
            // the whole batch as Failure with no result collection.
            this.taskFactoryHelper.StartNew(
                () =>
                {
                    // On authentication failure the callback reports NotAuthenticated for the
                    // whole batch with a null collection, and no request is processed.
                    if (!this.TryAuthenticate(
                        operationResult => RaiseDocumentsNewVersionUploadFinishedEvent(ExtensibilityResult.NotAuthenticated, null, raiseEvent)))
                    {
                        return;
                    }

                    var documentsNewVersionUploadResultCollection = new DocumentsNewVersionUploadResultCollection();

                    // Starts as Success and is overwritten only on failure paths, so one failed
                    // request leaves the batch result failed even if later requests succeed.
                    var lastResult = ExtensibilityResult.Success;

                    foreach (IDocumentNewVersionUploadDto uploadDto in documentsUploadDto)
                    {
                        // A request missing either the local path or the document id is rejected
                        // before any server call and reported as Failure with reason Unknown.
                        if (string.IsNullOrWhiteSpace(uploadDto.LocalDocumentPath) ||
                            string.IsNullOrWhiteSpace(uploadDto.DocumentId))
                        {
                            ExtensibilityTracingHelper.WriteIfEnabled(
                                string.Format("Import request is invalid. Request: {0}", uploadDto));

                            RaiseDocumentNewVersionUploadFinishedEvent(
                                new DocumentNewVersionUploadFinishedEventArg(
                                    new DocumentNewVersionUploadResult(
                                        ExtensibilityResult.Failure,
                                        SaveFailureReason.Unknown,
                                        null,
                                        uploadDto)),
                                documentsNewVersionUploadResultCollection,
                                raiseEvent);

                            lastResult = ExtensibilityResult.Failure;
                            continue;
                        }

                        try
                        {
                            // Looks up the target document on the server; a null result means the
                            // id matched no document.
                            var importingDocumentInfo = ExtensibilityProvider.GetDocumentInfoByImportRequest(
                                this.zentaNorAdapter,
                                uploadDto.DocumentId);

                            if (!string.IsNullOrWhiteSpace(uploadDto.DocumentId) && importingDocumentInfo == null)
                            {
                                ExtensibilityTracingHelper.WriteIfEnabled(
                                    string.Format("Importing document not found. Request: {0}", uploadDto));

                                // The per-document result is DocumentNotFound, while the batch
                                // result becomes plain Failure.
                                RaiseDocumentNewVersionUploadFinishedEvent(
                                    new DocumentNewVersionUploadFinishedEventArg(
                                        new DocumentNewVersionUploadResult(
                                            ExtensibilityResult.DocumentNotFound,
                                            SaveFailureReason.Unknown,
                                            null,
                                            uploadDto)),
                                    documentsNewVersionUploadResultCollection,
                                    raiseEvent);

                                lastResult = ExtensibilityResult.Failure;
                                continue;
                            }

                            var saveModel = ExtensibilityProvider.CreateDocumentNewVersionUploadingSaveModel(
                                importingDocumentInfo,
                                uploadDto);

                            // Recovers a document id encoded in the local file name; an empty
                            // result skips the DLP check below.
                            var originalDocumentId = FileNameNormalization.GetDocumentIdFromFileName(uploadDto.LocalDocumentPath);

                            if (!string.IsNullOrEmpty(originalDocumentId))
                            {
                                var originalDocumentInfo = this.zentaNorAdapter.GetDocumentInfo(
                                    originalDocumentId,
                                    optionalAttributes: OptionalAttributesHolder.ExtensibilityProviderGetDocumentInfoByImport).ToResult<DocumentInfo>();
                                var localFileId = Path.GetFileName(uploadDto.LocalDocumentPath);
                                // The DLP copy rule applies only when the source document differs
                                // from the target id, or when the file name on disk differs from
                                // the source document's name.
                                if (originalDocumentInfo != null && (!originalDocumentInfo.Identifier.Equals(uploadDto.DocumentId) || (!string.IsNullOrEmpty(localFileId) && !originalDocumentInfo.Name.Equals(localFileId))))
                                {
                                    // Blocks the background thread on the DLP task's Result; the
                                    // rule is checked against the source document's Id, not the
                                    // target.
                                    var dlpResult = dlpRuleChecker.CheckRule(new Common.Contracts.Models.EnvelopeIdDescription { StringRepresentation = originalDocumentInfo.Id }, DlpRules.Copy).Result;
                                    if (!dlpResult.HasPassed)
                                    {
                                        ExtensibilityTracingHelper.WriteIfEnabled(
                                            string.Format("Document new version upload has prohibited copy action by DLP. Request: {0}", uploadDto.ToString()));

                                        RaiseDocumentNewVersionUploadFinishedEvent(
                                         new DocumentNewVersionUploadFinishedEventArg(
                                             new DocumentNewVersionUploadResult(
                                                 ExtensibilityResult.CopyingDocumentBetweenCabinetsProhibited.GetSupportedResult(this.SupportedFeaturesInfo),
                                                 SaveFailureReason.Unknown,
                                                 null,
                                                 uploadDto)),
                                         documentsNewVersionUploadResultCollection,
                                         raiseEvent);

                                        lastResult = ExtensibilityResult.Failure.GetSupportedResult(this.SupportedFeaturesInfo);
                                        continue;
                                    }
                                }
                            }

                            // Saves the new content; a null result or one without HasResult ends
                            // this request, with a reason derived from the returned status.
                            var saveResult = echoingServiceAdapter.Save(saveModel);

                            if (saveResult is null || !saveResult.HasResult)
                            {
                                RaiseDocumentNewVersionUploadFinishedEvent(
                                    new DocumentNewVersionUploadFinishedEventArg(
                                        new DocumentNewVersionUploadResult(
                                            ExtensibilityResult.Failure,
                                            GetSaveFailureReasonForOperationResult(saveResult, importingDocumentInfo),
                                            null,
                                            uploadDto)),
                                    documentsNewVersionUploadResultCollection,
                                    raiseEvent);
                                lastResult = ExtensibilityResult.Failure;
                                continue;
                            }

                            // On a successful save no per-document result is added here. The
                            // collection and a callback that forwards to
                            // DocumentNewVersionUploadFinishedEvent are handed to the import
                            // command setup instead.
                            ExtensibilityProvider.ConfigureImportCommandForDocumentNewVersionUpload(
                                this.zentaNorAdapter,
                                (sender, arg) =>
                                {
                                    if (raiseEvent)
                                    {
                                        // This forwarding invokes the event directly rather than
                                        // through asyncEventHelper, and only when raiseEvent is
                                        // set.
                                        DocumentNewVersionUploadFinishedEvent?.Invoke(sender, arg);
                                    }
                                },
                                uploadDto,
                                saveResult.Result,
                                documentsNewVersionUploadResultCollection,
                                this);

                            // The executor may be null, in which case nothing runs after the save.
                            this.commandExecutorHelper.GetExecutor(saveResult.Result)?.Execute();
                        }
                        catch (Exception ex)
                        {
                            // An exception in one request is logged and reported for that request
                            // only; the loop continues with the next request.
                            this.exceptionLogger.Log(ex);
                            RaiseDocumentNewVersionUploadFinishedEvent(
                                new DocumentNewVersionUploadFinishedEventArg(
                                    new DocumentNewVersionUploadResult(
                                        ExtensibilityResult.Failure,
                                        SaveFailureReason.Unknown,
                                        null,
                                        uploadDto)),
                                documentsNewVersionUploadResultCollection,
                                raiseEvent);

                            lastResult = ExtensibilityResult.Failure;
                        }
                    }

                    // Raised after the loop, carrying every collected per-document result and
                    // lastResult.
                    RaiseDocumentsNewVersionUploadFinishedEvent(lastResult, documentsNewVersionUploadResultCollection, raiseEvent);
                },
                e =>
                {
                    this.exceptionLogger.Log(e);
                    RaiseDocumentsNewVersionUploadFinishedEvent(ExtensibilityResult.Failure, null, raiseEvent);
                });
        }

        /// <summary>
        /// Maps the status of a failed save to a reason. A null operationResult falls to the
        /// default and yields Unknown. Checkout and FinalFolder both give DocumentLocked; Checkin
        /// and CheckedOutByCurrentUser both give DocumentCheckedOut.
        /// </summary>
        private SaveFailureReason GetSaveFailureReasonForOperationResult(
            ZentaNor.Rest.Contracts.Models.OperationResult operationResult,
            DocumentInfo documentInfo)
        {
            switch (operationResult?.Status)
            {
                case OperationStatus.Checkout:
                case OperationStatus.FinalFolder:
                return SaveFailureReason.DocumentLocked;

                case OperationStatus.Checkin:
                return SaveFailureReason.DocumentCheckedOut;

                case OperationStatus.Explicit_ContentTooLarge:
                return SaveFailureReason.FileTooLarge;

                case OperationStatus.CheckedOutByCurrentUser:
                return SaveFailureReason.DocumentCheckedOut;

                case OperationStatus.Failed:
                // A generic failure is reported as offline only if the offline manager says so at
                // mapping time.
                if (this.offlineModeManager.IsOfflineMode())
                {
                    return SaveFailureReason.RenviDexIsOffline;
                }
                return SaveFailureReason.Unknown;

                case OperationStatus.AccessDenied:
                // documentInfo is non-null here, because a missing document was handled earlier.
                // Example: AccessDenied with HTTP 401 and edit permission gives Unknown; the same
                // with HTTP 403, or with neither edit nor admin permission, gives NoEditRights.
                if (operationResult.HttpStatusCode != 403 && (documentInfo.HasEditPermision || documentInfo.HasAdminPermision))
                {
                    return SaveFailureReason.Unknown;
                }
                return SaveFailureReason.NoEditRights;

                default:
                    return SaveFailureReason.Unknown;
            }
        }

        /// <summary>
        /// Closes a batch; the aggregate event is raised only when raiseEvent is set.
        /// </summary>
        private void RaiseDocumentsNewVersionUploadFinishedEvent(
            ExtensibilityResult extensibilityResult,
            DocumentsNewVersionUploadResultCollection resultCollection,
            bool raiseEvent)
        {
            if (raiseEvent)
            {
                var eventArg = new DocumentsNewVersionUploadFinishedEventArg(
                    extensibilityResult,
                    resultCollection);

                TraceHelper.TraceEvent(
                    this.DocumentsNewVersionUploadFinishedEvent,
                    typeof(DocumentsNewVersionUploadFinishedEventArg),
                    eventArg);

                // The first delegate checks for subscribers, so with no handler attached nothing
                // is invoked.
                this.asyncEventHelper.RaiseAsyncEvent(
                () => this.DocumentsNewVersionUploadFinishedEvent != null,
                () => this.DocumentsNewVersionUploadFinishedEvent.Invoke(this, eventArg));
            }

            // Runs regardless of raiseEvent, so a caller with events turned off still gets the
            // outcome by polling.
            this.documentsNewVersionUploadFinishedResult?.InitializeResult(extensibilityResult, resultCollection);
        }

        /// <summary>
        /// Adds the result to the batch collection before any event, even when raiseEvent is false,
        /// so the aggregate result lists every request that failed in this proxy.
        /// </summary>
        private void RaiseDocumentNewVersionUploadFinishedEvent(
            DocumentNewVersionUploadFinishedEventArg eventArg,
            IDocumentsNewVersionUploadResultCollection resultsCollection,
            bool raiseEvent)
        {
            resultsCollection.Add(eventArg.DocumentNewVersionUploadResult);

            if (raiseEvent)
            {
                TraceHelper.TraceEvent(
                    this.DocumentNewVersionUploadFinishedEvent,
                    typeof(DocumentNewVersionUploadFinishedEventArg),
                    eventArg);
                this.asyncEventHelper.RaiseAsyncEvent(
                () => this.DocumentNewVersionUploadFinishedEvent != null,
                () => this.DocumentNewVersionUploadFinishedEvent.Invoke(this, eventArg));
            }
        }

        /// <summary>
        /// Explicit interface member that forwards to the base class's SetAuthorizationContext.
        /// </summary>
        void IExtensibilityServiceProxy6.SetAuthorizationContext(IAuthorizationContext context)
        {
            this.SetAuthorizationContext(context);
        }
    }
}
