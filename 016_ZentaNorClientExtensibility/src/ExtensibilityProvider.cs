using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.Client.Presentation;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using DocumentInfo = ZentaNor.Client.Common.Contracts.Models.DocumentInfo;
using System.Windows.Interop;
using ProfileAttribute = ZentaNor.Client.Common.Contracts.Models.ProfileAttribute;
using BaseAfterSaveCommand = ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model.BaseAfterSaveCommand;
using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;
using ObtainDocumentWorkerRequest = ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest;
using ObtainDocumentApiCallBacksData = ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentApiCallBacksData;
using DlpRules = ZentaNor.Rest.Contracts.Enums.V2.DlpRules;
using OverwriteConfirmationResult = ZentaNor.Client.Common.Contracts.Enums.OverwriteConfirmationResult;
using ValidationHelper = ZentaNor.Client.Common.Contracts.ValidationHelper;

namespace ZentaNor.Client.Extensibility
{
    /// <summary>
    /// The extensibility provider.
    /// </summary>
    public class ExtensibilityProvider : Common.Contracts.AutorizationContextBase, IExtensibilityProvider
    {
        #region Fields

        /// <summary>
        /// The extensibility dialog factory.
        /// </summary>
        private readonly IExtensibilityDialogFactory dialogFactory;

        /// <summary>
        /// The save command executor.
        /// </summary>
        private readonly CommandExecutorHelper commandExecutorHelper;

        /// <summary>
        /// The echoing service adapter.
        /// </summary>
        private readonly IEchoingServiceAdapter echoingServiceAdapter;

        /// <summary>
        /// The processes helper.
        /// </summary>
        private readonly IProcessesHelper processHelper;

        /// <summary>
        /// The exception logger.
        /// </summary>
        private readonly IExceptionLogger exceptionLogger;

        /// <summary>
        /// The task factory helper.
        /// </summary>
        private readonly ITaskFactoryHelper taskFactoryHelper;

        /// <summary>
        /// The echoing process.
        /// </summary>
        private readonly IEchoingProcess echoingProcess;

        /// <summary>
        /// The documents adapter.
        /// </summary>
        private readonly IZentaNorAdapter documentsAdapter;

        /// <summary>
        /// The checkout state manager.
        /// </summary>
        private readonly ICheckoutManager manager;

        /// <summary>
        /// The file cache manager.
        /// </summary>
        private readonly IFileCacheManager fileCacheManager;

        /// <summary>
        /// The event stream.
        /// </summary>
        private readonly ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream globalEvents;

        /// <summary>
        /// The async helper.
        /// </summary>
        private readonly AsyncEventHelper asyncEventHelper;

        /// <summary>
        /// The echoing data adapter.
        /// </summary>
        private readonly IEchoingDataAdapter echoingDataAdapter;

        /// <summary>
        /// The view model factory.
        /// </summary>
        private readonly ZentaNor.Client.Presentation.ViewModels.ViewModelFactory viewModelFactory;

        /// <summary>
        /// The echoing settings adapter.
        /// </summary>
        private readonly IEchoingSettingsAdapter echoingSettingsAdapter;

        /// <summary>
        /// The DLP rule checker.
        /// </summary>
        private readonly IDlpRuleChecker dlpRuleChecker;

        /// <summary>
        /// The PromptIfEmpty helper.
        /// </summary>
        private readonly IPromptIfEmptyHelper promptIfEmptyHelper;

        /// <summary>
        /// The save result.
        /// </summary>
        private ISaveResult saveResult;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensibilityProvider"/> class.
        /// </summary>
        /// <param name="dialogFactory">
        /// The dialog factory.
        /// </param>
        /// <param name="commandExecutorHelper">
        /// The save command executor.
        /// </param>
        /// <param name="echoingServiceAdapter">
        /// The echoing service adapter.
        /// </param>
        /// <param name="processHelper">
        /// The processes helper.
        /// </param>
        /// <param name="exceptionLogger">
        /// The exception logger.
        /// </param>
        /// <param name="globalEvents">The global events stream.</param>
        /// <param name="taskFactoryHelper">
        /// The task factory helper.
        /// </param>
        /// <param name="echoingProcess">
        /// The echoing process.
        /// </param>
        /// <param name="documentsAdapter">
        /// The documents adapter.
        /// </param>
        /// <param name="manager">
        /// The checkout state manager.
        /// </param>
        /// <param name="fileCacheManager">
        /// The file cache manager.
        /// </param>
        /// <param name="asyncEventHelper">
        /// The async helper.
        /// </param>
        /// <param name="echoingDataAdapter">
        /// The echoing data adapter.
        /// </param>
        /// <param name="viewModelFactory">
        /// The view model factory.
        /// </param>
        /// <param name="echoingSettingsAdapter">
        /// The echoing settings adapter.
        /// </param>
        /// <param name="dlpRuleChecker">
        /// The Dlp rule checker.
        /// </param>
        /// <param name="promptIfEmptyHelper">
        /// The promptIfEmpty service.
        /// </param>
        /// <param name="offlineModeManager">
        /// The offline mode manager implementation.
        /// </param>
        public ExtensibilityProvider(
            IExtensibilityDialogFactory dialogFactory,
            CommandExecutorHelper commandExecutorHelper,
            IEchoingServiceAdapter echoingServiceAdapter,
            IProcessesHelper processHelper,
            IExceptionLogger exceptionLogger,
            ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream globalEvents,
            ITaskFactoryHelper taskFactoryHelper,
            IEchoingProcess echoingProcess,
            IZentaNorAdapter documentsAdapter,
            ICheckoutManager manager,
            IFileCacheManager fileCacheManager,
            AsyncEventHelper asyncEventHelper,
            IEchoingDataAdapter echoingDataAdapter,
            ZentaNor.Client.Presentation.ViewModels.ViewModelFactory viewModelFactory,
            IEchoingSettingsAdapter echoingSettingsAdapter,
            IDlpRuleChecker dlpRuleChecker,
            IPromptIfEmptyHelper promptIfEmptyHelper,
            IOfflineModeManager offlineModeManager)
            : base(offlineModeManager)
        {
            // The constructor only stores the injected services. The offline mode manager goes
            // only to the base authorization context, which supplies the TryAuthenticate,
            // SessionClientId, SessionClientSecret, IsAuthenticated and SupportedFeaturesInfo
            // members that the operations below rely on.
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.processHelper = processHelper;
            this.exceptionLogger = exceptionLogger;
            this.dialogFactory = dialogFactory;
            this.commandExecutorHelper = commandExecutorHelper;
            this.taskFactoryHelper = taskFactoryHelper;
            this.echoingProcess = echoingProcess;
            this.documentsAdapter = documentsAdapter;
            this.manager = manager;
            this.fileCacheManager = fileCacheManager;
            this.globalEvents = globalEvents;
            this.asyncEventHelper = asyncEventHelper;
            this.echoingDataAdapter = echoingDataAdapter;
            this.viewModelFactory = viewModelFactory;
            this.echoingSettingsAdapter = echoingSettingsAdapter;
            this.dlpRuleChecker = dlpRuleChecker;
            this.promptIfEmptyHelper = promptIfEmptyHelper;
        }

        #endregion

        #region Events

        /// <summary>
        /// The save as result event handler.
        /// </summary>
        public event SaveResultEventHandler SaveResultEvent;

        /// <summary>
        /// The check in result event handler.
        /// </summary>
        public event CheckInResultEventHandler CheckInResultEvent;

        /// <summary>
        /// The check out result event handler.
        /// </summary>
        public event ProcessDocumentEventHandler CheckOutResultEvent;

        /// <summary>
        /// The download result event handler.
        /// </summary>
        public event DownloadResultEventHandler DownloadResultEvent;

        /// <summary>
        /// The <see cref="DocumentImportedEvent" /> event handler.
        /// </summary>
        public event DocumentImportedEventHandler DocumentImportedEvent;

        /// <summary>
        /// The <see cref="DocumentsImportFinishedEvent" /> event handler.
        /// </summary>
        public event DocumentsImportFinishedEventHandler DocumentsImportFinishedEvent;

        /// <summary>
        /// The <see cref="EditProfileResultEvent" /> event handler.
        /// </summary>
        public event EditProfileEventHandler EditProfileResultEvent;

        #endregion

        #region Public methods

        /// <summary>
        /// Saves the edited document.
        /// </summary>
        /// <param name="fileName">The local file name.</param>
        /// <param name="addToRecents">if set to <c>true</c> [add to recents].</param>
        /// <param name="raiseEvent">if set to <c>true</c> [raise event].</param>
        [JournalMethod]
        public void Save([JournalParameter(Name = "file")]string fileName, bool addToRecents = true, bool raiseEvent = true)
        {
            // A fresh SaveResult is assigned before the background task is started. A
            // CheckSaveResult call made right after Save therefore returns this call's pending
            // object rather than the previous call's result. A second Save replaces the object
            // even while the first save is still running.
            this.saveResult = new SaveResult();
            taskFactoryHelper.StartNew(() =>
            {
                // If authentication fails, the callback fills the shared save result with the
                // failure and passes raiseEvent through, and the method stops. autoLogin is false
                // here, as in Checkin, whereas Checkout, Download, Import and EditProfile pass
                // true.
                var isAuthorized = this.TryAuthenticate(
                    operationResult => SaveOperationHelper.PopulateSaveResult(
                        this,
                        this.asyncEventHelper,
                        this.SaveResultEvent,
                        this.saveResult,
                        operationResult,
                        fileName,
                        null,
                        null,
                        raiseEvent),
                    autoLogin: false);
                if (!isAuthorized)
                {
                    return;
                }

                // No extensibility data adapter is passed, so SaveContent finds no save-as data.
                // The official, new, new-version and new-copy flags stay false, and the original
                // official version and overwrite answer stay null.
                SaveContent(
                    this,
                    this.echoingServiceAdapter,
                    this.documentsAdapter,
                    this.asyncEventHelper,
                    this.commandExecutorHelper,
                    this.SaveResultEvent,
                    this.saveResult,
                    this.SessionClientId,
                    this.SessionClientSecret,
                    fileName,
                    addToRecents,
                    raiseEvent,
                    this.IsAuthenticated);
            }, ex =>
            {
                // Any exception from authentication or from SaveContent ends up here and is
                // reported as Failed. Neither a local file name nor document info is attached.
                this.exceptionLogger.Log(ex);
                SaveOperationHelper.PopulateSaveResult(
                    this,
                    this.asyncEventHelper,
                    this.SaveResultEvent,
                    this.saveResult,
                    ExtensibilityResult.Failed,
                    fileName,
                    null,
                    null,
                    raiseEvent);
            });
        }

        /// <summary>
        /// The checkin.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        [JournalMethod]
        public void Checkin([JournalParameter(Name = "file")]string filePath)
        {
            taskFactoryHelper.StartNew(() =>
            {
                // Every check-in event built in this method carries the path in this format. For
                // example, "C:\docs\a.docx" becomes "File path: C:\docs\a.docx".
                const string messageFormat = "File path: {0}";
                var isAuthorized = this.TryAuthenticate(operationResult => this.RaiseCheckInEvent(new CheckInEventArg(operationResult)), autoLogin: false);
                if (!isAuthorized)
                {
                    return;
                }

                // A null echo info means the path is not a tracked echoed copy. That case is
                // reported as Denied without calling the echoing process.
                var echoingInfo = this.echoingServiceAdapter.GetDocumentEchoInfo(filePath);
                if (echoingInfo == null)
                {
                    var eventArg = new CheckInEventArg(ExtensibilityResult.Denied)
                    {
                        Message = string.Format(messageFormat, filePath)
                    };
                    this.RaiseCheckInEvent(eventArg);
                    return;
                }

                // The checkout state is set to closed for the echoed document's id, version and
                // user before the check-in runs. The state therefore changes even when Checkin
                // later returns a non-success result.
                this.manager.SetClosedState(echoingInfo.Id, echoingInfo.Version, echoingInfo.UserId, true);

                // Whatever result the echoing process returns is passed unchanged into the
                // check-in event.
                var result = this.echoingProcess.Checkin(filePath);
                var args = new CheckInEventArg(result)
                {
                    Message = string.Format(messageFormat, filePath)
                };
                this.RaiseCheckInEvent(args);

            }, ex =>
            {
                // The failure event also carries the full exception text in ExceptionDetails, so
                // subscribers can see the cause without the log.
                this.exceptionLogger.Log(ex);
                const string errorMessage = "File path: {0}";

                var eventArg = new CheckInEventArg(ExtensibilityResult.Failed)
                {
                    ExceptionDetails = ex.ToString(),
                    Message = string.Format(errorMessage, filePath)
                };

                this.RaiseCheckInEvent(eventArg);
            });
        }

        /// <summary>
        /// The checkout.
        /// </summary>
        /// <param name="id">The doc ID.</param>
        /// <param name="version">The doc version.</param>
        /// <param name="addToRecents">if set to <c>true</c> [add to recents].</param>
        [JournalMethod]
        public void Checkout(
            [JournalParameter(Name = "doc id")]string id,
            [JournalParameter(Name = "doc version")]int? version = null,
            bool addToRecents = true)
        {
            taskFactoryHelper.StartNew(() =>
            {
                // When authentication fails, the check-out event carries only the result, with no
                // file path and no document info.
                var isAuthorized = this.TryAuthenticate(
                    operationResult => this.RaiseCheckOutEvent(
                        new ProcessDocumentEventArg(operationResult, null, null)),
                    autoLogin: true);
                if (!isAuthorized)
                {
                    return;
                }

                var optionalAttributes = OptionalAttributesHolder.ExtensibilityProviderCheckOut;
                // The lookup uses the caller's id and an optional version. The result's Id,
                // Version and Extension, not the caller's values, feed the open request below, so
                // a null version resolves to whatever version the server returns.
                var documentInfoResult = this.documentsAdapter.GetDocumentInfo(id, version, true, optionalAttributes: optionalAttributes);
                if (!documentInfoResult.HasResult)
                {
                    // An unresolved document is reported as Denied. The fourth constructor
                    // argument here is false, unlike the other check-out events in this method.
                    this.RaiseCheckOutEvent(new ProcessDocumentEventArg(ExtensibilityResult.Denied, null, null, false));
                    return;
                }

                // The comparison ignores case, so a request for "abc" that resolves to "ABC"
                // clears nothing. Only a different resolved id clears the cached document info for
                // that resolved id.
                if (!string.Equals(id, documentInfoResult.Result.Id, StringComparison.OrdinalIgnoreCase))
                {
                    this.documentsAdapter.ClearDocumentInfoCache(documentInfoResult.Result.Id);
                }

                // Assigning CheckOutResultEvent copies the delegate's current invocation list.
                // Handlers subscribed after this point will not be called for this check-out.
                var request = new ObtainDocumentWorkerRequest
                {
                    Id = documentInfoResult.Result.Id,
                    Version = documentInfoResult.Result.Version,
                    Extension = documentInfoResult.Result.Extension,
                    Mode = ObtainDocumentMode.Checkout,
                    ObtainProcessInitializedPlace = ObtainProcessInitializedPlace.Extensibility,
                    ApiCallBacksData = new ObtainDocumentApiCallBacksData
                    {
                        ProcessDocumentHandler = this.CheckOutResultEvent,
                        RaiseEvent = true
                    },
                    AddToRecent = addToRecents,
                    ShowAlreadyOpenedWarningForApiRequests = false
                };

                // Opening the document performs the actual check-out. This method raises no
                // success event itself, so any success report reaches subscribers through the
                // handler placed in the request.
                this.echoingServiceAdapter.OpenDocument(request);
            }, ex =>
            {
                this.exceptionLogger.Log(ex);
                this.RaiseCheckOutEvent(new ProcessDocumentEventArg(ExtensibilityResult.Failed, null, null));
            });
        }

        /// <summary>
        /// Gets the local document info.
        /// </summary>
        /// <param name="fullFileName">The full file name.</param>
        /// <returns>The <see cref="IDocumentInfo" />.</returns>
        public IDocumentInfo GetLocalDocumentInfo(string fullFileName)
        {
            // This runs synchronously on the caller's thread without authentication, unlike the
            // operation methods. The echo info, read with its IsOfficial flag refreshed, is
            // converted to the extensibility document info through NullCheck.
            return this.echoingServiceAdapter
                .GetDocumentEchoInfoWithUpdatedIsOfficialFlag(fullFileName)
                .NullCheck(i => DocumentInfoHelpers.ToExtensibilityDocumentInfo(i));
        }

        /// <summary>
        /// The download.
        /// </summary>
        /// <param name="localFolderPath">The local folder path.</param>
        /// <param name="docID">The document ID.</param>
        /// <param name="version">The document version.</param>
        /// <param name="addToRecents">if set to <c>true</c> [add to recents].</param>
        [JournalMethod]
        public void Download(
            string localFolderPath,
            [JournalParameter(Name = "doc id")]string docID,
            [JournalParameter(Name = "doc version")]int? version = null,
            bool addToRecents = true)
        {
            this.taskFactoryHelper.StartNew(() =>
            {
                // When authentication fails, the download event carries only the result, with no
                // path and no document info.
                var isAuthorized = this.TryAuthenticate(operationResult => this.RaiseDownloadEvent(new DownloadEventArg(operationResult, null, null)), autoLogin: true);
                if (!isAuthorized)
                {
                    return;
                }

                var optionalAttributes = OptionalAttributesHolder.ExtensibilityProviderDownload;
                // The lookup uses the caller's id and optional version. A missing result is
                // reported as Denied before any DLP check or status notification.
                var documentInfoResult = this.documentsAdapter.GetDocumentInfo(docID, version, true, optionalAttributes: optionalAttributes);
                if (!documentInfoResult.HasResult)
                {
                    this.RaiseDownloadEvent(new DownloadEventArg(ExtensibilityResult.Denied, null, null));
                    return;
                }
                // The DLP download rule applies only when the target folder differs from the
                // echoing folder. string.Equals here is ordinal and case-sensitive, so "C:\Echo"
                // and "c:\echo" count as different and trigger the check.
                if (!this.echoingSettingsAdapter.EchoingFolderPath.Equals(localFolderPath))
                {
                    // Waiting on Result blocks the background thread until the rule check
                    // completes. The version sent is the caller's requested version, possibly
                    // null, not the resolved one.
                    var ruleCheckResult = this.dlpRuleChecker.CheckRule(new EnvelopeIdDescription { StringRepresentation = documentInfoResult.Result.Id, VersionNumber = version }, DlpRules.Download, repositoryId: null).Result;
                    if (!ruleCheckResult.HasPassed)
                    {
                        // A failed rule yields Forbidden, mapped through GetSupportedResult
                        // against the session's supported features before it is raised.
                        this.RaiseDownloadEvent(new DownloadEventArg(ExtensibilityResult.Forbidden.GetSupportedResult(this.SupportedFeaturesInfo), null, null));
                        return;
                    }
                }
                // As in Checkout, the cache for the resolved id is cleared only when it differs
                // from the requested id, compared without regard to case.
                if (!string.Equals(docID, documentInfoResult.Result.Id, StringComparison.OrdinalIgnoreCase))
                {
                    this.documentsAdapter.ClearDocumentInfoCache(documentInfoResult.Result.Id);
                }

                // The status model describes the resolved document and marks the download as in
                // progress. It is version specific and shown as a top-most window.
                var arguments = new NotifyStatusModel
                {
                    Id = documentInfoResult.Result.Id,
                    Version = documentInfoResult.Result.Version,
                    Name = documentInfoResult.Result.Name,
                    Extension = documentInfoResult.Result.Extension,
                    IsVersionSpecific = true,
                    IsTopMostWindow = true,
                    Status = NotificationStatus.InProgress,
                    Message = Resources.DownloadDocument
                };
                // The in-progress notice is pushed to the global event stream before the download
                // starts. This method pushes no completion notice.
                this.globalEvents.Push(new DocumentStatusMessage { Model = arguments });

                // The download blocks the background thread. addToRecents is forwarded to the file
                // cache manager, which returns the local path.
                var filePath = this.fileCacheManager.DownloadDocument(localFolderPath, documentInfoResult.Result, addToRecents).Result;

                // A null or empty path counts as a failed download, but the event still carries
                // the resolved document info so subscribers know which document failed.
                if (string.IsNullOrEmpty(filePath))
                {
                    this.RaiseDownloadEvent(new DownloadEventArg(ExtensibilityResult.Failed, null, documentInfoResult.Result.ToExtensibilityDocumentInfo()));
                    return;
                }

                this.RaiseDownloadEvent(new DownloadEventArg(ExtensibilityResult.Succeeded, filePath, documentInfoResult.Result.ToExtensibilityDocumentInfo()));
            }, ex =>
            {
                // Exceptions from any step, including the blocking waits above, become a Failed
                // event with no path and no info.
                this.exceptionLogger.Log(ex);
                var eventArg = new DownloadEventArg(ExtensibilityResult.Failed, null, null);
                this.RaiseDownloadEvent(eventArg);
            });
        }

        /// <summary>
        /// The import.
        /// </summary>
        /// <param name="importRequests">The import document requests.</param>
        [JournalMethod]
        public void Import(IImportDocumentsRequestCollection importRequests)
        {
            this.taskFactoryHelper.StartNew(() =>
            {
                // When authentication fails, only the finished event is raised, with no results
                // collection. No per-document events are raised.
                var isAuthorized = this.TryAuthenticate(
                    operationResult => this.RaiseDocumentsImportFinishedEvent(
                        new DocumentsImportFinishedEventArg(operationResult)),
                    autoLogin: true);
                if (!isAuthorized)
                {
                    return;
                }

                // The collection gathers every per-document result raised through
                // RaiseDocumentImportedEvent. The configured save commands also receive it, so
                // results from completed saves can join it as well.
                var resultCollection = new ImportDocumentsResultCollection();
                // This holds the most recent failure or forbidden outcome and never returns to
                // Succeeded. For example, requests that end Forbidden, then succeed, then Failed
                // give Failed, and a batch with no failures gives Succeeded. Saves that complete
                // do not change it.
                ExtensibilityResult lastImportResult = ExtensibilityResult.Succeeded;
                foreach (IImportDocumentRequest importRequest in importRequests)
                {
                    // A request is invalid when it has no local path, or when it has none of
                    // cabinet id, document id or container id. Whitespace-only values count as
                    // missing.
                    if (string.IsNullOrWhiteSpace(importRequest.LocalDocumentPath)
                        || (string.IsNullOrWhiteSpace(importRequest.CabinetId)
                            && string.IsNullOrWhiteSpace(importRequest.DocumentId)
                            && string.IsNullOrWhiteSpace(importRequest.ContainerId)))
                    {
                        ExtensibilityTracingHelper.WriteIfEnabled($"Import request is invalid. Request: {importRequest}");
                        this.RaiseDocumentImportedEvent(
                            new DocumentImportedEventArg(
                                new ImportDocumentResult(ExtensibilityResult.Failed, null, importRequest)),
                            resultCollection);
                        lastImportResult = ExtensibilityResult.Failed;
                        continue;
                    }

                    try
                    {
                        var cabinetId = importRequest.CabinetId;
                        // Document info is fetched only when the request names a document id.
                        // Otherwise it stays null, and the request is treated as a new document
                        // throughout.
                        var documentInfo = this.GetDocumentInfoByImportRequest(importRequest);

                        if (!string.IsNullOrWhiteSpace(importRequest.DocumentId))
                        {
                            // An unresolved document is reported to subscribers as Denied, but
                            // lastImportResult records it as Failed.
                            if (documentInfo == null)
                            {
                                ExtensibilityTracingHelper.WriteIfEnabled($"Importing document not found. Request: {importRequest}");
                                this.RaiseDocumentImportedEvent(
                                    new DocumentImportedEventArg(
                                        new ImportDocumentResult(ExtensibilityResult.Denied, null, importRequest)),
                                    resultCollection);
                                lastImportResult = ExtensibilityResult.Failed;
                                continue;
                            }

                            // For an existing document, its own cabinet replaces the request's
                            // cabinet id, so metadata and prompt-if-empty rules come from where
                            // the document actually lives.
                            cabinetId = documentInfo.CabinetId;
                        }

                        // The already-opened check runs only when the request does not create a
                        // new version. It returns false for new documents, so they are never
                        // blocked here.
                        if (!importRequest.CreateNewVersion
                            && this.CheckIfDocumentAlreadyOpened(documentInfo))
                        {
                            ExtensibilityTracingHelper.WriteIfEnabled($"Importing document already opened by renviDex. Request: {importRequest}");
                            this.RaiseDocumentImportedEvent(
                                new DocumentImportedEventArg(
                                    new ImportDocumentResult(ExtensibilityResult.Failed, null, importRequest)),
                                resultCollection);
                            lastImportResult = ExtensibilityResult.Failed;
                            continue;
                        }

                        // An empty default collection is used only for new documents. For an
                        // existing document imported without attributes, null is passed. The last
                        // argument tells the helper whether the request supplied attributes
                        // itself.
                        var defaultProfileAttributes = documentInfo == null ? new ProfileAttributesCollection() : null;
                        var metaData = ProfileAttributeDataHelper.RetrieveCabinetMetaData(
                            this.documentsAdapter,
                            cabinetId,
                            importRequest.ProfileAttributes ?? defaultProfileAttributes,
                            importRequest.ProfileAttributes != null);

                        // The prompt-if-empty rules are updated on the metadata attributes before
                        // they are validated. The admin flag comes from the existing document and
                        // is false for new ones.
                        metaData?.NullCheck(i =>
                        {
                            this.promptIfEmptyHelper.UpdateTreatAsRequired(i.ProfileAttributes, cabinetId, documentInfo?.HasAdminPermision ?? false, true);
                        });

                        // With no metadata the expression gives false and the import continues. It
                        // stops only when metadata exists and its attributes fail validation.
                        if (metaData?.NullCheck(i => !ValidationHelper.ValidateProfileAttributes(i.ProfileAttributes, false)) ?? false)
                        {
                            ExtensibilityTracingHelper.WriteIfEnabled($"Importing document has invalid profile attributes. Request: {importRequest}");
                            // Profile attributes are invalid
                            this.RaiseDocumentImportedEvent(
                                new DocumentImportedEventArg(
                                    new ImportDocumentResult(ExtensibilityResult.Failed, null, importRequest)),
                                resultCollection);
                            lastImportResult = ExtensibilityResult.Failed;
                            continue;
                        }

                        // The save model is built from the request, the resolved document and the
                        // metadata before the rule checks below. A request rejected by those
                        // checks never reaches the save.
                        var saveModel = CreateSaveModel(importRequest.LocalDocumentPath, documentInfo, importRequest, metaData, importRequest.AddToRecents, this.echoingServiceAdapter);

                        // A file name that encodes a document id ties the local file to that
                        // document. That document is then checked against the request.
                        var documentIdFromFileName = FileNameNormalization.GetDocumentIdFromFileName(importRequest.LocalDocumentPath);

                        // Prohibit rewriting another document during the import
                        if (!string.IsNullOrEmpty(documentIdFromFileName))
                        {
                            var originalDocInfo = this.documentsAdapter.GetDocumentInfo(documentIdFromFileName, optionalAttributes: OptionalAttributesHolder.ExtensibilityProviderGetDocumentInfoByImport).ToResult();

                            // The Copy rule is checked when the document named by the file differs
                            // from the requested document, or when a non-empty requested name
                            // differs from that document's name.
                            if(originalDocInfo != null && (!originalDocInfo.Identifier.Equals(importRequest.DocumentId) ||
                            (!string.IsNullOrEmpty(importRequest.DocumentName) && !originalDocInfo.Name.Equals(importRequest.DocumentName))))
                            {
                                // Check if the selected file name corresponds to a DE
                                // DLP can prohibit copy
                                var ruleCheckResult = this.dlpRuleChecker.CheckRule(new EnvelopeIdDescription { StringRepresentation = originalDocInfo.Id }, DlpRules.Copy, repositoryId: null).Result;
                                // A failed Copy rule records Forbidden, mapped through the
                                // supported features, both in the event and in lastImportResult,
                                // and moves on to the next request.
                                if (!ruleCheckResult.HasPassed)
                                {
                                    ExtensibilityTracingHelper.WriteIfEnabled($"Importing document has prohibited copy action by DLP. Request: {importRequest}");
                                    this.RaiseDocumentImportedEvent(
                                        new DocumentImportedEventArg(
                                            new ImportDocumentResult(ExtensibilityResult.Forbidden.GetSupportedResult(this.SupportedFeaturesInfo), null, importRequest)),
                                        resultCollection);
                                    lastImportResult = ExtensibilityResult.Forbidden.GetSupportedResult(this.SupportedFeaturesInfo);
                                    continue;
                                }
                            }
                        }

                        // Check if metadata corresponds to ws attribute values
                        // DLP1 can prohibit move
                        // In other words it's a prohibition to copy profile item with invalid WS values if DLP allows PI creation
                        if (documentInfo != null)
                        {
                            // Only attributes marked as workspace or workspace-organized take part
                            // in the move check.
                            var wsAttributes = documentInfo.ProfileAttributes
                                .Where(attr => attr.Definition.IsWorkspaceAttribute || attr.Definition.IsWorkspaceOrganizedAttribute)
                                .ToList();

                            // The first workspace attribute's linked id names the attribute whose
                            // value is compared below. It is null when the document has no
                            // workspace attribute.
                            var linkedAttrId = wsAttributes?.FirstOrDefault(attr => attr.Definition.IsWorkspaceAttribute)?.Definition.LinkedId;

                            var wsOrgAttribute = documentInfo.ProfileAttributes.FirstOrDefault(x => x.Id == linkedAttrId);

                            // Without request attributes the list is empty, so only the
                            // linked-attribute comparison in the condition below can trigger the
                            // Move check.
                            var documentProfileAttrs = importRequest.ProfileAttributes != null ? ProfileAttributeDataHelper.GetDocumentAttributesCollection(importRequest.ProfileAttributes) : new List<NdDocumentAttribute>();

                            var docAttrWsOrg = documentProfileAttrs.FirstOrDefault(x => x.Id == linkedAttrId);

                            // The Move rule is checked in two cases. The first is when a request
                            // attribute with a workspace attribute's id carries a different value.
                            // The second is when the document's linked attribute has a value that
                            // the request does not match. For example, a document whose linked
                            // attribute has a value, imported with no attributes, has a null
                            // request-side value and so goes through the check.
                            if (documentInfo.ProfileAttributes.Where(x => x.Definition.IsWorkspaceAttribute || x.Definition.IsWorkspaceOrganizedAttribute).Any(attr => documentProfileAttrs.Any(x => x.Id.Equals(attr.Id) && !string.Equals(x.Value, attr.Value))) || (wsOrgAttribute?.Value != null && !wsOrgAttribute.Value.Equals(docAttrWsOrg?.Value)))
                            {
                                // Check if the selected file name corresponds to a DE
                                var ruleCheckResult = this.dlpRuleChecker.CheckRule(new EnvelopeIdDescription { StringRepresentation = documentInfo.Id, VersionNumber = documentInfo.Version }, DlpRules.Move, repositoryId: null).Result;
                                // A failed Move rule is reported as Forbidden, mapped through the
                                // supported features, and the request is skipped, just as for
                                // Copy.
                                if (!ruleCheckResult.HasPassed)
                                {
                                    ExtensibilityTracingHelper.WriteIfEnabled($"Importing document has prohibited move action by DLP. Request: {importRequest}");
                                    this.RaiseDocumentImportedEvent(
                                    new DocumentImportedEventArg(
                                        new ImportDocumentResult(ExtensibilityResult.Forbidden.GetSupportedResult(this.SupportedFeaturesInfo), null, importRequest)),
                                    resultCollection);
                                    lastImportResult = ExtensibilityResult.Forbidden.GetSupportedResult(this.SupportedFeaturesInfo);
                                    continue;
                                }
                            }
                        }

                        // The echoing service produces the after-save command. If that fails,
                        // ToResultOrException can throw into the per-request catch. When it yields
                        // no command, no per-document event is raised here and lastImportResult is
                        // unchanged.
                        var backgroundSaveResult = this.echoingServiceAdapter.Save(saveModel).ToResultOrException();

                        if (backgroundSaveResult != null)
                        {
                            // The command is configured with the DocumentImportedEvent delegate as
                            // it stands now and with the shared results collection, so its
                            // completion reports this request.
                            this.ConfigureImportCommand(this.DocumentImportedEvent, importRequest, backgroundSaveResult, resultCollection);

                            // The null-conditional call means a command with no executor is
                            // configured but never run.
                            this.commandExecutorHelper.GetExecutor(backgroundSaveResult)?.Execute();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure in one request is logged and reported for that request only.
                        // The loop continues with the next request.
                        this.exceptionLogger.Log(ex);
                        this.RaiseDocumentImportedEvent(
                        new DocumentImportedEventArg(
                                new ImportDocumentResult(ExtensibilityResult.Failed, null, importRequest)),
                            resultCollection);
                        lastImportResult = ExtensibilityResult.Failed;
                    }
                }

                // The finished event carries the collection filled so far and the last recorded
                // failure, or Succeeded if no request failed.
                this.RaiseDocumentsImportFinishedEvent(new DocumentsImportFinishedEventArg(lastImportResult, resultCollection));
            }, e =>
            {
                // A failure outside the per-request handling, such as in authentication or in
                // enumerating the requests, ends the import. It reports Failed with a null
                // collection, even if some requests were already handled.
                this.exceptionLogger.Log(e);

                this.RaiseDocumentsImportFinishedEvent(
                    new DocumentsImportFinishedEventArg(ExtensibilityResult.Failed, null));
            });
        }

        /// <summary>
        /// Edits the document profile.
        /// </summary>
        /// <param name="docID">The document ID.</param>
        /// <param name="attributes">The profile attributes to set.</param>
        [JournalMethod]
        public void EditProfile([JournalParameter(Name = "doc id")]string docID, IProfileAttributesCollection attributes)
        {
            taskFactoryHelper.StartNew(() =>
            {
                // When authentication fails, the edit-profile event carries only the result, with
                // no document id and an empty attribute collection.
                var isAuthorized = this.TryAuthenticate(
                    operationResult => this.PopulateEditProfileResult(
                        operationResult),
                    autoLogin: true);
                if (!isAuthorized)
                {
                    return;
                }

                // A null or empty attribute set counts as success without contacting the server.
                // The event carries no document id.
                if (attributes == null || attributes.Count == 0)
                {
                    this.PopulateEditProfileResult(ExtensibilityResult.Succeeded, null, null);
                    return;
                }

                var optionalAttributes = OptionalAttributesHolder.ExtensibilityProviderEditProfile;
                var documentInfoResult =
                    this.documentsAdapter.GetDocumentInfo(
                        docID,
                        optionalAttributes: optionalAttributes);
                // An unresolved document is reported as Denied. Missing cabinet metadata is
                // reported as Failed below.
                if (!documentInfoResult.HasResult)
                {
                    this.PopulateEditProfileResult(ExtensibilityResult.Denied, docID, null);
                    return;
                }

                var metaDataResult =
                    this.documentsAdapter.GetMetadata(documentInfoResult.Result.CabinetId, null);

                if (!metaDataResult.HasResult)
                {
                    this.PopulateEditProfileResult(ExtensibilityResult.Failed, docID, null);
                    return;
                }

                // The closed-attribute flag is computed once from the document's cabinet and used
                // both when preparing the profile and when saving it.
                var isFilingToClosedAttributesAllowed = LocationMetadataLoadingHelper.CheckFilingToClosedAttributesAllowed(
                    documentInfoResult.Result.CabinetId,
                    this.documentsAdapter);

                // PopulateEditProfileResult is passed as a callback, so the helper can raise the
                // edit-profile event itself. When it returns null, this method raises nothing
                // further.
                var profileAttributesToUpdate =
                    ProfileAttributeDataHelper.PrepareProfileToUpdate(
                        this.documentsAdapter,
                        this.viewModelFactory,
                        this.PopulateEditProfileResult,
                        documentInfoResult.Result.ProfileAttributes,
                        attributes,
                        metaDataResult.Result.ProfileAttributes.Select(i => i.Definition).ToList(),
                        documentInfoResult.Result.CabinetId,
                        docID,
                        isFilingToClosedAttributesAllowed);

                // Prompt-if-empty rules are applied using the document's admin permission. The
                // final argument is false here, whereas Import passes true.
                this.promptIfEmptyHelper.UpdateTreatAsRequired(profileAttributesToUpdate, documentInfoResult.Result.CabinetId, documentInfoResult.Result.HasAdminPermision, false);

                if (profileAttributesToUpdate != null)
                {
                    // The Move rule is checked only when the new values would override workspace
                    // attributes. Other profile edits skip DLP.
                    if (ProfileAttributesHelper.CheckThatWorkspaceAttributesWillBeOverriding(profileAttributesToUpdate, documentInfoResult.Result.ProfileAttributes))
                    {
                        //check DLP1
                        var ruleCheckResult = this.dlpRuleChecker.CheckRule(new EnvelopeIdDescription { StringRepresentation = documentInfoResult.Result.Id }, DlpRules.Move, repositoryId: null).Result;
                        if (!ruleCheckResult.HasPassed)
                        {
                            this.PopulateEditProfileResult(ExtensibilityResult.Forbidden.GetSupportedResult(this.SupportedFeaturesInfo), docID, null);
                            return;
                        }
                    }
                    // Read-only attributes may change only when the helper allows it for the
                    // user's cabinet admin status. If cabinet info is unavailable, the user is
                    // treated as not an admin.
                    if (!ProfileAttributesHelper.CheckReadOnlyAttributesCanBeChanged(profileAttributesToUpdate,
                                                                                documentInfoResult.Result.ProfileAttributes,
                                                                                
                                                        this.documentsAdapter.GetCabinetInfo(documentInfoResult.Result.CabinetId).ToResult()?.IsUserCabinetAdmin ?? false))
                    {
                        this.PopulateEditProfileResult(ExtensibilityResult.Failed, docID, null);
                        return;
                    }

                    // The update uses the resolved document id, while every event in this method
                    // reports the caller's docID.
                    var updateOperationResult =
                        this.documentsAdapter.SetDocumentProfile(
                            documentInfoResult.Result.Id,
                            profileAttributesToUpdate,
                            isFilingToClosedAttributesAllowed);

                    // On success, the updated profile is read back and sent with the event. On
                    // failure, the attributes are null, which PopulateEditProfileResult turns into
                    // an empty collection.
                    this.PopulateEditProfileResult(
                        updateOperationResult.IsSuccessful
                            ? ExtensibilityResult.Succeeded
                            : ExtensibilityResult.Failed,
                        docID,
                        updateOperationResult.IsSuccessful ? ProfileAttributeDataHelper.GetUpdatedDocumentProfile(
                            this.documentsAdapter,
                            docID,
                            profileAttributesToUpdate) : null);
                }
            }, ex =>
            {
                // Any exception is reported as Failed for the caller's docID with an empty
                // attribute collection.
                this.exceptionLogger.Log(ex);
                this.PopulateEditProfileResult(ExtensibilityResult.Failed, docID, null);
            });
        }

        /// <summary>
        /// Checks the state of the save result.
        /// </summary>
        /// <returns>The <see cref="ISaveResult" />.</returns>
        public ISaveResult CheckSaveResult()
        {
            // This returns the object created by the latest Save, which the background task fills
            // in later. It is null before Save has ever been called.
            return this.saveResult;
        }

        /// <summary>
        /// Raises the check out event.
        /// </summary>
        /// <param name="eventArg">The event arg.</param>
        private void RaiseCheckOutEvent(ProcessDocumentEventArg eventArg)
        {
            // The event is traced first. The field is then read again inside the lambdas when the
            // async helper runs them, so the subscribers present at raise time are the ones
            // called.
            TraceHelper.TraceEvent(this.CheckOutResultEvent, typeof(ProcessDocumentEventArg), eventArg);
            this.asyncEventHelper.RaiseAsyncEvent(
                    () => this.CheckOutResultEvent != null,
                    () => this.CheckOutResultEvent(this, eventArg));
        }

        /// <summary>
        /// Raises the check in event.
        /// </summary>
        /// <param name="eventArg">The event arg.</param>
        private void RaiseCheckInEvent(CheckInEventArg eventArg)
        {
            // This follows the same trace-then-raise pattern as the check-out event, for check-in
            // results.
            TraceHelper.TraceEvent(this.CheckInResultEvent, typeof(CheckInEventArg), eventArg);
            this.asyncEventHelper.RaiseAsyncEvent(
                    () => this.CheckInResultEvent != null,
                    () => this.CheckInResultEvent(this, eventArg));
        }

        /// <summary>
        /// Raises the download event.
        /// </summary>
        /// <param name="eventArg">The event arg.</param>
        private void RaiseDownloadEvent(DownloadEventArg eventArg)
        {
            // This follows the same trace-then-raise pattern for download results.
            TraceHelper.TraceEvent(this.DownloadResultEvent, typeof(DownloadEventArg), eventArg);
            this.asyncEventHelper.RaiseAsyncEvent(
                    () => this.DownloadResultEvent != null,
                    () => this.DownloadResultEvent(this, eventArg));
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name="eventArg">The event argument.</param>
        private void RaiseDocumentsImportFinishedEvent(DocumentsImportFinishedEventArg eventArg)
        {
            // This follows the same trace-then-raise pattern for the batch-finished event.
            TraceHelper.TraceEvent(this.DocumentsImportFinishedEvent, typeof(DocumentsImportFinishedEventArg), eventArg);
            this.asyncEventHelper.RaiseAsyncEvent(
                () => this.DocumentsImportFinishedEvent != null,
                () => this.DocumentsImportFinishedEvent(this, eventArg));
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name="eventArg">The event argument.</param>
        /// <param name="resultsCollection">The result collection.</param>
        private void RaiseDocumentImportedEvent(DocumentImportedEventArg eventArg, IImportDocumentsResultCollection resultsCollection)
        {
            // The result is added to the collection before the event is raised, so the finished
            // event's collection includes it even when nobody subscribes to per-document events.
            resultsCollection.Add(eventArg.ImportResult);
            TraceHelper.TraceEvent(this.DocumentImportedEvent, typeof(DocumentImportedEventArg), eventArg);
            this.asyncEventHelper.RaiseAsyncEvent(
                () => this.DocumentImportedEvent != null,
                () => this.DocumentImportedEvent(this, eventArg));
        }

        /// <summary>
        /// Configures the import command.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="importRequest">The import document request.</param>
        /// <param name="saveCommand">The save command.</param>
        /// <param name="resultsCollection">The result collection.</param>
        private void ConfigureImportCommand(
            DocumentImportedEventHandler callback,
            IImportDocumentRequest importRequest,
            BaseAfterSaveCommand saveCommand,
            IImportDocumentsResultCollection resultsCollection)
        {
            // This forwards to the static overload with this provider as the event sender and its
            // own documents adapter.
            ConfigureImportCommand(
                this.documentsAdapter,
                callback,
                importRequest,
                saveCommand,
                resultsCollection,
                this);
        }

        /// <summary>
        /// Configures the import command.
        /// </summary>
        /// <param name="adapter">The ZentaNor adapter.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="importRequest">The import document request.</param>
        /// <param name="saveCommand">The save command.</param>
        /// <param name="resultsCollection">The result collection.</param>
        /// <param name="eventSender">The event main event sender.</param>
        public static void ConfigureImportCommand(
            IZentaNorAdapter adapter,
            DocumentImportedEventHandler callback,
            IImportDocumentRequest importRequest,
            BaseAfterSaveCommand saveCommand,
            IImportDocumentsResultCollection resultsCollection,
            object eventSender)
        {
            // Only the import properties of the shared data object are filled. The fourth argument
            // is the negation of the request's Checkout flag, so an import that asks for checkout
            // passes false.
            var data = new PopulateApiSaveResultData
            {
                EventSender = eventSender,
                ImportRequest = importRequest,
                ImportCallBack = callback,
                ImportResultsCollection = resultsCollection
            };

            SaveOperationHelper.ConfigureSaveCommand(adapter, saveCommand, data, !importRequest.Checkout);
        }

        /// <summary>
        /// Configures the import command.
        /// </summary>
        /// <param name="adapter">The ZentaNor adapter.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="importRequest">The import document request.</param>
        /// <param name="saveCommand">The save command.</param>
        /// <param name="resultsCollection">The result collection.</param>
        /// <param name="eventSender">The event main event sender.</param>
        public static void ConfigureImportCommand(
            IZentaNorAdapter adapter,
            DocumentImportedEvent3Handler callback,
            IImportDocumentRequest2 importRequest,
            BaseAfterSaveCommand saveCommand,
            IImportDocumentsResultCollection2 resultsCollection,
            object eventSender)
        {
            // This version-2 overload fills the ImportRequest2, ImportCallback3 and collection-2
            // properties instead. The Checkout flag is negated in the same way.
            var data = new PopulateApiSaveResultData
            {
                EventSender = eventSender,
                ImportRequest2 = importRequest,
                ImportCallback3 = callback,
                ImportDocumentsResultCollection2 = resultsCollection
            };

            SaveOperationHelper.ConfigureSaveCommand(adapter, saveCommand, data, !importRequest.Checkout);
        }

        /// <summary>
        /// Configures the import command for a document new version upload.
        /// </summary>
        /// <param name="adapter">The ZentaNor adapter.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="documentNewVersionUploadDto">The document new version import request</param>
        /// <param name="saveCommand">The save command.</param>
        /// <param name="resultsCollection">The result collection.</param>
        /// <param name="eventSender">The event main event sender.</param>
        public static void ConfigureImportCommandForDocumentNewVersionUpload(
            IZentaNorAdapter adapter,
            DocumentNewVersionUploadFinishedHandler callback,
            IDocumentNewVersionUploadDto documentNewVersionUploadDto,
            BaseAfterSaveCommand saveCommand,
            IDocumentsNewVersionUploadResultCollection resultsCollection,
            object eventSender)
        {
            // New version uploads fill their own three properties and always pass true as the
            // fourth argument.
            var data = new PopulateApiSaveResultData
            {
                EventSender = eventSender,
                DocumentNewVersionUploadDto = documentNewVersionUploadDto,
                DocumentNewVersionUploadFinishedHandler = callback,
                DocumentsNewVersionUploadResultCollection = resultsCollection,
            };

            SaveOperationHelper.ConfigureSaveCommand(adapter, saveCommand, data, true);
        }

        /// <summary>
        /// The create save model.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="documentInfo">The document info.</param>
        /// <param name="importRequest">The import document request.</param>
        /// <param name="directoryMetadata">The directory metadata.</param>
        /// <param name="addToRecents">if set to <c>true</c> [add to recents].</param>
        /// <param name="echoingServiceAdapter">The echoing service adapter.</param>
        /// <returns>The <see cref="SaveModel" />.</returns>
        public static SaveModel CreateSaveModel(string filePath, DocumentInfo documentInfo, IImportDocumentRequest importRequest, NdDirectoryMetadata directoryMetadata, bool addToRecents, IEchoingServiceAdapter echoingServiceAdapter = null)
        {
            // The file's extension without its dot becomes the single filter item, and that item
            // is also the selected one.
            var newDoc = new DocumentTypeFilterItem { Extension = FileNameNormalization.GetFileExtensionWithoutDot(filePath) };
            var filterItems = new List<DocumentTypeFilterItem> { newDoc };

            var saveModel = NdDialogConfigurationHelper.CreateSaveModel(filePath, filterItems, newDoc);
            saveModel.VersionDescription = string.Empty;
            saveModel.SelectedItemModel = documentInfo;
            // A container id takes priority over the cabinet id. For example, an empty ContainerId
            // with CabinetId "C1" files into "C1" with IsCabinetDestination true.
            saveModel.FilingContainerId = !string.IsNullOrWhiteSpace(importRequest.ContainerId) ? importRequest.ContainerId : importRequest.CabinetId;
            saveModel.IsCabinetDestination = string.IsNullOrWhiteSpace(importRequest.ContainerId);
            // For a new document, IsNew is true and the new-version and official flags are false.
            // For an existing document with CreateNewVersion, the official flag follows
            // MakeOfficial. For an existing document without it, all three flags are false.
            saveModel.IsNew = documentInfo == null;
            saveModel.IsNewVersion = documentInfo != null ? importRequest.CreateNewVersion : false;
            saveModel.IsOfficialVersion = documentInfo != null && importRequest.CreateNewVersion ? importRequest.MakeOfficial : false;
            // Profile attributes are forced into view only for a new version of an existing
            // document whose metadata has attributes. The second argument given to NullCheck is
            // false.
            saveModel.ForceShowProfileAttributes = documentInfo != null && importRequest.CreateNewVersion && directoryMetadata.NullCheck(i => i.ProfileAttributes != null, false);
            // Attributes come from the metadata when present. Otherwise they come from the
            // existing document, or from an empty list for a new one.
            saveModel.ProfileAttributes = directoryMetadata.NullCheck(i => i.ProfileAttributes,
                documentInfo != null ? documentInfo.ProfileAttributes : new List<ProfileAttribute>());
            // The name comes from the existing document's file name first, then the requested
            // name, then the local path, with the extension removed. For example, a new document
            // from "C:\in\report.pdf" with no name becomes "report".
            saveModel.FileName = Path.GetFileNameWithoutExtension(documentInfo != null ? documentInfo.FileName : !string.IsNullOrWhiteSpace(importRequest.DocumentName) ? importRequest.DocumentName : importRequest.LocalDocumentPath);
            saveModel.AddToRecent = addToRecents;

            return saveModel;
        }

        /// <summary>
        /// The create save model.
        /// </summary>
        /// <param name="documentInfo">The document info.</param>
        /// <param name="uploadDto">The document upload request</param>
        /// <returns>The <see cref="SaveModel" />.</returns>
        public static SaveModel CreateDocumentNewVersionUploadingSaveModel(DocumentInfo documentInfo, IDocumentNewVersionUploadDto uploadDto)
        {
            // Unlike CreateSaveModel, this always marks a new version. It sets no filing container
            // and starts with an empty attribute list.
            var localFilePath = uploadDto.LocalDocumentPath;

            var newDoc = new DocumentTypeFilterItem { Extension = FileNameNormalization.GetFileExtensionWithoutDot(localFilePath) };
            var filterItems = new List<DocumentTypeFilterItem> { newDoc };

            var saveModel = NdDialogConfigurationHelper.CreateSaveModel(localFilePath, filterItems, newDoc);
            saveModel.VersionDescription = string.Empty;
            saveModel.SelectedItemModel = documentInfo;
            saveModel.IsNew = documentInfo == null;
            saveModel.IsNewVersion = true;
            // The version can be official only for an existing document with MakeOfficial set.
            saveModel.IsOfficialVersion = documentInfo != null && uploadDto.MakeOfficial;
            saveModel.ProfileAttributes = new List<ProfileAttribute>();

            var localFileName = Path.GetFileName(uploadDto.LocalDocumentPath);

            // The name comes from the existing document's file name first, then the local file
            // name, with the whole path used only when the file name is empty.
            saveModel.FileName = Path.GetFileNameWithoutExtension(documentInfo != null ? documentInfo.FileName : !string.IsNullOrWhiteSpace(localFileName) ? localFileName : uploadDto.LocalDocumentPath);

            return saveModel;
        }

        /// <summary>
        /// Gets the document info by import request.
        /// </summary>
        /// <param name="importRequest">The import document request.</param>
        /// <returns>The <see cref="DocumentInfo" />.</returns>
        private DocumentInfo GetDocumentInfoByImportRequest(IImportDocumentRequest importRequest)
        {
            return GetDocumentInfoByImportRequest(this.documentsAdapter, importRequest);
        }

        /// <summary>
        /// Gets the document info by import request.
        /// </summary>
        /// <param name="documentsAdapter">The document adapter.</param>
        /// <param name="importRequest">The import document request.</param>
        /// <returns>The <see cref="DocumentInfo" />.</returns>
        public static DocumentInfo GetDocumentInfoByImportRequest(IZentaNorAdapter documentsAdapter, IImportDocumentRequest importRequest)
        {
            DocumentInfo documentInfo = null;

            // A lookup happens only when a document id is given. Otherwise null is returned, which
            // callers treat as a new document.
            if (!string.IsNullOrWhiteSpace(importRequest.DocumentId))
            {
                int? version = null;

                // A version is passed only when DocumentVersion holds an int. Any other value
                // leaves it null, so the adapter looks up without a version.
                if (importRequest.DocumentVersion.NullCheck(i => i is int))
                {
                    version = (int)importRequest.DocumentVersion;
                }

                documentInfo = documentsAdapter.GetDocumentInfo(importRequest.DocumentId, version, optionalAttributes: OptionalAttributesHolder.ExtensibilityProviderGetDocumentInfoByImport).ToResult();
            }

            return documentInfo;
        }

        /// <summary>
        /// Gets the document info by import request.
        /// </summary>
        /// <param name="documentsAdapter">The document adapter.</param>
        /// <param name="documentId">Document Id.</param>
        /// <returns>The <see cref="DocumentInfo" />.</returns>
        public static DocumentInfo GetDocumentInfoByImportRequest(IZentaNorAdapter documentsAdapter, string documentId)
        {
            DocumentInfo documentInfo = null;

            // This overload looks up by id alone, never with a version. A blank id yields null.
            if (!string.IsNullOrWhiteSpace(documentId))
            {
                documentInfo = documentsAdapter.GetDocumentInfo(documentId, optionalAttributes: OptionalAttributesHolder.ExtensibilityProviderGetDocumentInfoByImport).ToResult();
            }

            return documentInfo;
        }

        /// <summary>
        /// Checks whether the document is already opened locally.
        /// </summary>
        /// <param name="documentInfo">The document info.</param>
        /// <returns><c>true</c> if an echoed copy is not checked in; otherwise <c>false</c>.</returns>
        private bool CheckIfDocumentAlreadyOpened(DocumentInfo documentInfo)
        {
            return CheckIfDocumentAlreadyOpened(this.echoingDataAdapter, this.echoingServiceAdapter, documentInfo);
        }

        /// <summary>
        /// Checks whether the document is already opened locally.
        /// </summary>
        /// <param name="echoingDataAdapter">The echoing data adapter.</param>
        /// <param name="echoingServiceAdapter">The echoing service adapter.</param>
        /// <param name="documentInfo">The document info.</param>
        /// <returns><c>true</c> if an echoed copy is not checked in; otherwise <c>false</c>.</returns>
        public static bool CheckIfDocumentAlreadyOpened(IEchoingDataAdapter echoingDataAdapter, IEchoingServiceAdapter echoingServiceAdapter, DocumentInfo documentInfo)
        {
            // A missing document cannot be open locally, so new-document imports always pass this
            // check.
            if (documentInfo == null)
            {
                return false;
            }

            // The current user id is obtained by blocking on the task. Any echoed record for that
            // user with this exact id and version whose state is anything other than CheckedIn
            // counts as opened.
            var userId = echoingServiceAdapter.GetCurrentUserId().Result;
            return echoingDataAdapter.ReadByIdAndVersion(userId, documentInfo.Id, documentInfo.Version).Any(i => i.State != EchoingFileState.CheckedIn);
        }

        /// <summary>
        /// Saves a content.
        /// </summary>
        /// <param name="sender">The extensibility provider.</param>
        /// <param name="echoingServiceAdapter">The echoing service adapter.</param>
        /// <param name="documentsAdapter">The document adapter.</param>
        /// <param name="asyncHelper">The async helper.</param>
        /// <param name="commandExecutorHelper">The command executor helper.</param>
        /// <param name="saveResultEvent">The save result event.</param>
        /// <param name="saveOperationResult">The save operation result.</param>
        /// <param name="sessionClientId">The client Id.</param>
        /// <param name="sessionClientSecret">The client secret.</param>
        /// <param name="fileName">The file name.</param>
        /// <param name="addToRecents">if set to <c>true</c> [add to recents].</param>
        /// <param name="raiseEvent">if set to <c>true</c> [raise event].</param>
        /// <param name="isAuthenticated">if set to <c>true</c> the session is authenticated.</param>
        /// <param name="extensibilityDataAdapter">The extensibility data adapter.</param>
        public static void SaveContent(
            Common.Contracts.AutorizationContextBase sender,
            IEchoingServiceAdapter echoingServiceAdapter,
            IZentaNorAdapter documentsAdapter,
            AsyncEventHelper asyncHelper,
            CommandExecutorHelper commandExecutorHelper,
            SaveResultEventHandler saveResultEvent,
            ISaveResult saveOperationResult,
            string sessionClientId,
            string sessionClientSecret,
            string fileName,
            bool addToRecents,
            bool raiseEvent,
            bool isAuthenticated,
            IExtensibilityDataAdapter extensibilityDataAdapter = null)
        {
            // Only a file the echoing service tracks can be saved. An unknown file is reported as
            // Denied, with no local name or document info.
            var echoedDocument = echoingServiceAdapter.ReadByLocalFileName(fileName);

            if (echoedDocument == null)
            {
                SaveOperationHelper.PopulateSaveResult(
                    sender,
                    asyncHelper,
                    saveResultEvent,
                    saveOperationResult,
                    ExtensibilityResult.Denied,
                    fileName,
                    null,
                    null,
                    raiseEvent);

                return;
            }

            var newDoc = new DocumentTypeFilterItem { Extension = FileNameNormalization.GetFileExtensionWithoutDot(fileName) };
            var filterItems = new List<DocumentTypeFilterItem> { newDoc };

            var saveModel = NdDialogConfigurationHelper.CreateSaveModel(fileName, filterItems, newDoc);

            // Save-as data exists only when a data adapter is supplied. Without it, the flags set
            // below fall back to false or null.
            var extensibilitySaveAsOperationResult = extensibilityDataAdapter?.GetExtensibilitySaveAsResult(fileName);

            saveModel.DocumentEchoInfo = echoedDocument;
            saveModel.VersionDescription = string.Empty;
            saveModel.IsOfficialVersion = extensibilitySaveAsOperationResult?.IsOfficial ?? false;
            saveModel.IsReadOnly = false;
            saveModel.IsNew = extensibilitySaveAsOperationResult?.IsNew ?? false;
            saveModel.IsNewVersion = extensibilitySaveAsOperationResult?.IsNewVersion ?? false;
            saveModel.IsNewCopy = extensibilitySaveAsOperationResult?.IsNewCopy ?? false;
            saveModel.AddToRecent = addToRecents;
            saveModel.OriginalDocumentOfficialVersion = extensibilitySaveAsOperationResult?.OriginalDocumentOfficialVersion;
            // The stored overwrite answer is cast to the client's OverwriteConfirmationResult enum
            // through its nullable form, so a missing answer stays null.
            saveModel.OverwriteConfirmationAnswer = (OverwriteConfirmationResult?)extensibilitySaveAsOperationResult?.OverwriteConfirmationResult;
            var raiseAfterSave = false;

            if (extensibilitySaveAsOperationResult != null && extensibilityDataAdapter != null)
            {
                // The save-as data is removed as soon as it has been read, so it applies to this
                // save only. A later save of the same file starts with default flags.
                extensibilityDataAdapter.RemoveExtensibilitySaveAsResultForDocument(fileName);
            }

            // SaveContent is used here, whereas Import calls Save on the echoing service.
            // ToResultOrException may throw, which the caller's error handler turns into Failed.
            var backgroundSaveResult = echoingServiceAdapter.SaveContent(saveModel).ToResultOrException();

            if (backgroundSaveResult != null)
            {
                const bool SaveAsFromExtensibility = false;
                var data = new PopulateApiSaveResultData
                {
                    EventSender = sender,
                    SaveCallBack = saveResultEvent,
                    OriginalFileName = fileName,
                    RaiseEvent = raiseEvent,
                    SaveDocumentResult = saveOperationResult
                };

                // The command is configured so its completion fills the shared save result and the
                // save callback. The fourth argument is the local constant false.
                var saveCommand = SaveOperationHelper.ConfigureSaveCommand(
                    documentsAdapter,
                    backgroundSaveResult,
                    data,
                    SaveAsFromExtensibility);

                // The task queue item is recorded for the document under the chosen user, together
                // with the session client id and secret. This is queued before the command runs.
                var userId = GetDocumentUser(isAuthenticated, echoingServiceAdapter, echoedDocument);

                echoingServiceAdapter.AddTaskQueueItem(echoedDocument.Id, userId, sessionClientId, sessionClientSecret, false);

                // raiseAfterSave becomes true only when an executor exists and Execute returns
                // true. A null command, a missing executor or a false return leaves it false.
                raiseAfterSave = commandExecutorHelper.GetExecutor(saveCommand)?.Execute() ?? false;
            }

            // Every path that did not hand reporting to the executed command ends here as Failed,
            // with the echoed file's local name and document info attached.
            if (!raiseAfterSave)
            {
                SaveOperationHelper.PopulateSaveResult(
                    sender,
                    asyncHelper,
                    saveResultEvent,
                    saveOperationResult,
                    ExtensibilityResult.Failed,
                    fileName,
                    echoedDocument?.LocalFileName,
                    echoedDocument.ToExtensibilityDocumentInfo(),
                    raiseEvent);
            }
        }

        /// <summary>
        /// Gets the document user id.
        /// </summary>
        /// <param name="isAuthenticated">if set to <c>true</c> the session is authenticated.</param>
        /// <param name="echoingServiceAdapter">The echoing service adapter.</param>
        /// <param name="documentEchoInfo">The document echo info.</param>
        /// <returns>The user id.</returns>
        public static string GetDocumentUser(bool isAuthenticated, IEchoingServiceAdapter echoingServiceAdapter, ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo documentEchoInfo)
        {
            string userId;

            // Without authentication, the user stored on the echo info is used. Otherwise, the
            // current user is fetched from the server, blocking until it returns.
            if (!isAuthenticated)
            {
                userId = documentEchoInfo.UserId;
            }
            else
            {
                userId = echoingServiceAdapter.GetCurrentUserId().Result;
            }

            return userId;
        }

        /// <summary>
        /// Populates the edit profile result.
        /// </summary>
        /// <param name="result">The operation result.</param>
        /// <param name="documentId">The document Id.</param>
        /// <param name="attributes">The profile attributes.</param>
        private void PopulateEditProfileResult(ZentaNor.Client.COM.ExtensibilityResult result, string documentId = null, IProfileAttributesCollection attributes = null)
        {
            // Null attributes become an empty collection, so subscribers never receive null
            // attributes. A null document id passes through as null.
            var eventArg = new EditProfileEventArg(result, documentId, attributes ?? new ProfileAttributesCollection());
            TraceHelper.TraceEvent(this.EditProfileResultEvent, typeof(EditProfileEventArg), eventArg);

            this.asyncEventHelper.RaiseAsyncEvent(
                () => this.EditProfileResultEvent != null,
                () => this.EditProfileResultEvent(this, eventArg));
        }

        #endregion

        #region IAuthorizationContext implementation

        /// <summary>
        /// Sets authorization context.
        /// </summary>
        /// <param name="context">Authorization context.</param>
        void IExtensibilityProvider.SetAuthorizationContext(IAuthorizationContext context)
        {
            // The explicit interface member forwards to the base class's SetAuthorizationContext.
            // That context is what later TryAuthenticate calls and session credentials depend on.
            this.SetAuthorizationContext(context);
        }

        #endregion
    }
}
