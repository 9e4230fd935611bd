/*
 * Exposes document operations to an external extensibility client: check-in, check-out, download,
 * profile editing, import and save, plus synchronous lookups of document info and OAuth tokens.
 * Each asynchronous operation first replaces its per-kind result object, then runs its work
 * through taskFactoryHelper.StartNew, authenticating first and ending either in one of the private
 * Raise methods or in a helper that receives the same event and result object. The Raise methods
 * fire the public event through asyncEventHelper only when the caller asked for events, and they
 * also fill the result object. A caller can therefore subscribe to the event or poll the matching
 * Check method instead. Every journaled public method reports its name and arguments to one
 * shared, lazily created journal decorator on entry, and failures in background work are logged
 * and mapped to ExtensibilityResult.APIError.
 */
namespace ZentaNor.Client.Extensibility
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reflection;

    using DecoratorAddin.Decorators;
    using ZentaNor.Client.BusinessLogic;
    using ZentaNor.Client.COM;
    using ZentaNor.Client.Common;
    using ZentaNor.Client.Common.AfterSaveCommands;
    using ZentaNor.Client.Common.Contracts;
    using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
    using ZentaNor.Client.Common.Contracts.Infrastructure;
    using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Contracts.Models;
    using ZentaNor.Client.Common.Contracts.Models.Messages;
    using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
    using ZentaNor.Client.Common.Contracts.Models.Splunk;
    using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
    using ZentaNor.Client.Common.Helpers;
    using ZentaNor.Client.Common.Infrastructure;
    using ZentaNor.Client.COM.Helpers;
    using ZentaNor.Client.COM.Interfaces;
    using ZentaNor.Client.COM.Models;
    using ZentaNor.Client.Extensibility.Helpers;
    using ZentaNor.Client.Presentation;
    using ZentaNor.Client.Presentation.Helpers;
    using ZentaNor.Client.Presentation.Properties;
    using ZentaNor.Client.Presentation.Tools;
    using ZentaNor.Client.Presentation.ViewModels;
    using ZentaNor.Decorators.Contract;
    using ZentaNor.Decorators.Contract.DecoratorFactories;
    using ZentaNor.Rest.Contracts.Enums.V2;
    using ZentaNor.Rest.Contracts.Models;
    using ZentaNor.Rest.Contracts.Models.V1;
    using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;
    using ObtainDocumentWorkerRequest = ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest;
    using ObtainDocumentApiCallBacksData = ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentApiCallBacksData;
    using DlpRules = ZentaNor.Rest.Contracts.Enums.V2.DlpRules;
    using ValidationHelper = ZentaNor.Client.Common.Contracts.ValidationHelper;

    /// <summary>
    /// TryAuthenticate, IsAuthenticated, SessionClientId, SessionClientSecret,
    /// SupportedFeaturesInfo and GetValue are used through this but are not declared in this class,
    /// so changes to authentication behaviour belong outside it.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = "Interface implementation")]
    public class ExtensibilityServiceProxy2 : Common.Contracts.AutorizationContextBase, IExtensibilityServiceProxy2
    {
        /// <summary>
        /// Turns a configured save command result into an executor; Checkin2 and Import2 run it
        /// only when an executor comes back, through NullCheck.
        /// </summary>
        private readonly CommandExecutorHelper commandExecutorHelper;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IExceptionLogger exceptionLogger;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IEchoingProcess echoingProcess;
        private readonly IZentaNorAdapter documentsAdapter;
        /// <summary>
        /// Used only by the no-upload branch of Checkin2, which marks the local item as closed
        /// before checking the file in.
        /// </summary>
        private readonly ICheckoutManager manager;
        /// <summary>
        /// Every Raise method passes its event invocation to this helper together with a null
        /// check, so handlers are never invoked directly from the worker lambdas.
        /// </summary>
        private readonly AsyncEventHelper asyncEventHelper;
        private readonly IFileCacheManager fileCacheManager;
        private readonly IEventStream globalEvents;
        private readonly ViewModelFactory viewModelFactory;
        private readonly IEchoingDataAdapter echoingDataAdapter;
        private readonly IOAuthUtilities oAuthUtilities;
        /// <summary>
        /// Checks DLP rules before risky actions: Download when a file leaves the echoing folder,
        /// Move when workspace attributes change, and Copy when an import reuses another document's
        /// file.
        /// </summary>
        private readonly IDlpRuleChecker dlpRuleChecker;
        private readonly IEchoingSettingsAdapter echoingSettingsAdapter;
        private readonly IPromptIfEmptyHelper promptIfEmptyHelper;
        private readonly IExtensibilityDataAdapter extensibilityDataAdapter;

        /// <summary>
        /// Static and lazy, so one decorator is created on first journaled call and shared by all
        /// instances; Lazy&lt;T&gt; with the default mode also makes that creation thread-safe.
        /// </summary>
        private static readonly Lazy<IExtensibilityJournalDecorator> IExtensibilityJournalDecorator = new Lazy<IExtensibilityJournalDecorator>(DecoratorFactories.ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>);

        /// <summary>
        /// These six fields hold the result object for the most recent call of each operation kind.
        /// A new call replaces the object, and the Raise methods write into whatever object the
        /// field holds when they run, so only the latest call of each kind can be polled.
        /// </summary>
        private ICheckInResult checkInResult;
        private ICheckOutResult checkOutResult;
        private IDownloadResult downloadResult;
        private IEditProfileResult editProfileResult;
        private IDocumentsImportFinishedResult importDocumentResult;
        private ISaveResult saveOperationResult;

        /// <summary>
        /// offlineModeManager goes only to the base class; all other dependencies are stored for
        /// use by the operations below.
        /// </summary>
        public ExtensibilityServiceProxy2(
            CommandExecutorHelper commandExecutorHelper,
            IEchoingServiceAdapter echoingServiceAdapter,
            IExceptionLogger exceptionLogger,
            ITaskFactoryHelper taskFactoryHelper,
            IEchoingProcess echoingProcess,
            IZentaNorAdapter documentsAdapter,
            ICheckoutManager manager,
            AsyncEventHelper asyncEventHelper,
            IFileCacheManager fileCacheManager,
            IEventStream globalEvents,
            ViewModelFactory viewModelFactory,
            IEchoingDataAdapter echoingDataAdapter,
            IOAuthUtilities oAuthUtilities,
            IDlpRuleChecker dlpRuleChecker,
            IEchoingSettingsAdapter echoingSettingsAdapter,
            IPromptIfEmptyHelper promptIfEmptyHelper,
            IExtensibilityDataAdapter extensibilityDataAdapter,
            IOfflineModeManager offlineModeManager)
            : base(offlineModeManager)
        {
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.exceptionLogger = exceptionLogger;
            this.commandExecutorHelper = commandExecutorHelper;
            this.taskFactoryHelper = taskFactoryHelper;
            this.echoingProcess = echoingProcess;
            this.documentsAdapter = documentsAdapter;
            this.manager = manager;
            this.asyncEventHelper = asyncEventHelper;
            this.fileCacheManager = fileCacheManager;
            this.globalEvents = globalEvents;
            this.viewModelFactory = viewModelFactory;
            this.echoingDataAdapter = echoingDataAdapter;
            this.oAuthUtilities = oAuthUtilities;
            this.dlpRuleChecker = dlpRuleChecker;
            this.echoingSettingsAdapter = echoingSettingsAdapter;
            this.promptIfEmptyHelper = promptIfEmptyHelper;
            this.extensibilityDataAdapter = extensibilityDataAdapter;
        }

        /// <summary>
        /// Each event reports the end of one operation kind and is raised only when the caller
        /// passed raiseEvent true; the Check methods offer the same outcome by polling.
        /// </summary>
        public event CheckInResultEventHandler CheckIn2ResultEvent;

        public event ProcessDocumentEventHandler CheckOut2ResultEvent;

        public event DownloadResultEventHandler Download2ResultEvent;

        public event DocumentsImportFinishedEventHandler DocumentsImportFinished2Event;

        /// <summary>
        /// Raised once per import request. RaiseDocumentImportedEvent uses it for rejected
        /// requests, and the DocumentImportCallBack local function in Import2 uses it for requests
        /// that reach the save command.
        /// </summary>
        public event DocumentImportedEventHandler DocumentImported2Event;

        public event SaveResultEventHandler Save2ResultEvent;

        public event EditProfileEventHandler EditProfile2ResultEvent;

        /// <summary>
        /// Checks in a locally echoed file. With uploadChanges it saves the local content as a new
        /// official version through the save command pipeline; without it, it only marks the item
        /// closed and checks it in. The method returns at once, and the outcome arrives later
        /// through CheckIn2ResultEvent or CheckCheckIn2Result.
        /// </summary>
        [JournalMethod]
        public void Checkin2([JournalParameter(Name = "file")] string fileName, bool uploadChanges = true, bool raiseEvent = true, bool addToRecents = false, bool autoLogin = true)
        {
            // The arguments array mirrors the parameter order, so it must be kept in step with the
            // signature when parameters are added or reordered.
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[]
                {
                    fileName, uploadChanges, raiseEvent, addToRecents, autoLogin
                }
            });
            // Reset before the task starts, so polling right after the call sees a fresh,
            // uninitialized result rather than the previous check-in's outcome.
            this.checkInResult = new CheckInResult();
            this.taskFactoryHelper.StartNew(
                () =>
                {
                    // The callback receives the authentication outcome and forwards it as the
                    // check-in result, so an authentication failure is reported through the normal
                    // event path before the method returns.
                    if (!this.TryAuthenticate(operationResult => this.RaiseCheckInEvent(operationResult, raiseEvent), autoLogin: autoLogin))
                    {
                        return;
                    }

                    // Only files the echoing service knows by their local name can be checked in;
                    // anything else is reported as NotFoundError.
                    var item = this.echoingServiceAdapter.ReadByLocalFileName(fileName);
                    if (item == null)
                    {
                        this.RaiseCheckInEvent(ExtensibilityResult.NotFoundError, raiseEvent);
                        return;
                    }

                    if (uploadChanges)
                    {
                        // The filter list holds a single entry built from the file's own
                        // extension, for example "docx" for "report.docx", so the save model keeps
                        // the existing file type.
                        var documentTypeFilterItem = new DocumentTypeFilterItem { Extension = FileNameNormalization.GetFileExtensionWithoutDot(fileName) };

                        var documentTypeFilterItems = new List<DocumentTypeFilterItem> { documentTypeFilterItem };

                        // The flags below make this a save of an existing document as an official,
                        // editable version with an empty description, tied to the echoed item
                        // through DocumentEchoInfo.
                        var saveModel = NdDialogConfigurationHelper.CreateSaveModel(fileName, documentTypeFilterItems, documentTypeFilterItem);
                        saveModel.DocumentEchoInfo = item;
                        saveModel.VersionDescription = string.Empty;
                        saveModel.IsOfficialVersion = true;
                        saveModel.IsReadOnly = false;
                        saveModel.IsNew = false;
                        saveModel.AddToRecent = addToRecents;
                        // ToResultOrException yields null when no result came back; in that case
                        // this branch reports nothing further.
                        var result = this.echoingServiceAdapter.SaveContent(saveModel).ToResultOrException();

                        if (result != null)
                        {
                            // The check-in event delegate is copied into this object at this
                            // moment, so handlers subscribed after this line are not part of it.
                            // Unlike the other branches, success here is not reported through
                            // RaiseCheckInEvent; the handler and checkInResult are passed to
                            // ConfigureSaveCommand instead.
                            var populateApiSaveResultData = new PopulateApiSaveResultData
                            {
                                EventSender = this,
                                OriginalFileName = fileName,
                                RaiseEvent = raiseEvent,
                                CheckInResult = this.checkInResult,
                                CheckInCallBack = this.CheckIn2ResultEvent
                            };
                            var commandResult = SaveOperationHelper.ConfigureSaveCommand(this.documentsAdapter, result, populateApiSaveResultData, true);

                            // A null command means the save could not be configured, which is
                            // reported as APIError.
                            if (commandResult == null)
                            {
                                this.RaiseCheckInEvent(ExtensibilityResult.APIError, raiseEvent);
                                return;
                            }

                            // Resolved before queuing because the task queue item records which
                            // user the document belongs to.
                            var documentUser = ExtensibilityProvider.GetDocumentUser(this.IsAuthenticated, this.echoingServiceAdapter, item);

                            // If document is new then it is not in the queue
                            if (!saveModel.IsNew)
                            {
                                // IsNew is set to false above, so on this path the item is always
                                // added to the task queue with the session client credentials.
                                this.echoingServiceAdapter.AddTaskQueueItem(item.Id, documentUser, this.SessionClientId, this.SessionClientSecret, false);
                            }

                            // Execution happens only when the helper supplies an executor for the
                            // command; otherwise nothing runs and nothing more is reported here.
                            this.commandExecutorHelper.GetExecutor(commandResult).NullCheck(e => e.Execute());
                        }
                    }
                    else
                    {
                        // The local item is marked closed before the echoing process checks the
                        // file in, and the process's own result is reported unchanged.
                        manager.SetClosedState(item.Id, item.Version, item.UserId, true);
                        var result = echoingProcess.Checkin(fileName);
                        RaiseCheckInEvent(result, raiseEvent);
                    }
                },
                ex =>
                {
                    exceptionLogger.Log(ex);
                    RaiseCheckInEvent(ExtensibilityResult.APIError, raiseEvent);
                });
        }

        /// <summary>
        /// Synchronous lookup of server-side information for a locally echoed file, returning a
        /// result object instead of raising an event.
        /// </summary>
        [JournalMethod]
        public IGetDocumentInfoResult GetDocumentInfo([JournalParameter(Name = "file")] string fullFileName, bool addNavigationPath)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { fullFileName, addNavigationPath } });
            // Starts as APIError and becomes Success only when every lookup succeeds; the
            // authentication callback may overwrite it with its own outcome. A file unknown to the
            // echoing service therefore yields APIError, not NotFoundError.
            var extResult = ExtensibilityResult.APIError;
            IDocumentInfo2 documentInfo = null;
            var getDocumentInfoResult = new GetDocumentInfoResult();
            string accessToken = null;

            if (this.TryAuthenticate(operationResult => extResult = operationResult))
            {
                // The echo info is refreshed with the current official-version flag, and its id
                // and version drive the server query.
                var localDocument = this.echoingServiceAdapter.GetDocumentEchoInfoWithUpdatedIsOfficialFlag(fullFileName);
                if (localDocument != null)
                {
                    var documentInfoNdApiResult = this.documentsAdapter.GetDocumentInfo(localDocument.Id, localDocument.Version, true, null, false, true, OptionalAttributesHolder.ExtensibilityServiceGetDocumentInfo, true, false);
                    if (documentInfoNdApiResult.HasResult)
                    {
                        var documentInfoNd = documentInfoNdApiResult.Result;
                        // The cabinet name is needed to build the extensibility document info, so
                        // a failed cabinet lookup makes the whole call fail even when the document
                        // itself was found.
                        var docInfoApiResult = this.echoingServiceAdapter.GetCabinetInfo(documentInfoNd.CabinetId);
                        if (docInfoApiResult.HasResult)
                        {
                            documentInfo = documentInfoNd.ToExtensibilityDocumentInfo2(docInfoApiResult.Result.Name);
                            // The access token is a value stored under the document id; it stays
                            // null on every path that does not reach this line.
                            accessToken = GetValue<string>(localDocument.Id);
                            extResult = ExtensibilityResult.Success;
                        }
                    }
                }
            }

            // Always initialized, so callers get a result object on every path; documentInfo and
            // accessToken are null unless extResult is Success.
            getDocumentInfoResult.InitializeResult(extResult, documentInfo, accessToken);
            return getDocumentInfoResult;
        }

        /// <summary>
        /// Synchronous; returns the current OAuth tokens wrapped in an extensibility result, and
        /// never throws because exceptions are caught and logged.
        /// </summary>
        [JournalMethod]
        public IExtensibilityTokensInfo GetActualTokens()
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { } });
            // In this method only the authentication callback changes this value, so the returned
            // result reflects authentication and not the token retrieval itself.
            var result = ExtensibilityResult.APIError;
            ActualTokensInfo tokens = null;

            try
            {
                if (this.TryAuthenticate(operationResult => result = operationResult))
                {
                    tokens = this.oAuthUtilities.GetActualTokens();
                }
            }
            catch (Exception ex)
            {
                this.exceptionLogger.Log(ex);
            }

            var extensibilityTokensInfo = new ExtensibilityTokensInfo();
            // With no tokens, both token strings are null and the expiration is DateTime.MinValue,
            // which lets callers tell there was no valid expiry.
            extensibilityTokensInfo.Initialize(result, tokens?.AccessToken, tokens?.RefreshToken, tokens?.ExpirationDate ?? DateTime.MinValue);
            return extensibilityTokensInfo;
        }

        /// <summary>
        /// Returns whatever the last Checkin2 call stored; it is null before the first call and
        /// uninitialized until that call's task reports.
        /// </summary>
        public ICheckInResult CheckCheckIn2Result()
        {
            return this.checkInResult;
        }

        /// <summary>
        /// Checks out a document by id and optional version: it resolves the server document, then
        /// asks the echoing service to open it in checkout mode. The outcome arrives through a
        /// callback inside the open request.
        /// </summary>
        [JournalMethod]
        public void Checkout2([JournalParameter(Name = "doc id")] string id, [JournalParameter(Name = "doc version")] int? version, bool raiseEvent, bool addToRecents)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { id, version, raiseEvent, addToRecents }
            });

            this.checkOutResult = new CheckOutResult();
            this.taskFactoryHelper.StartNew(
                () =>
                {
                    // Authentication failures are reported through the error variant, which has no
                    // file path or document info to include.
                    if (!this.TryAuthenticate(operationResult => this.RaiseCheckOutErrorEvent(operationResult, raiseEvent)))
                    {
                        return;
                    }

                    // A null version is passed through unchanged, so the server decides which
                    // version to return.
                    var documentInfoResult = this.documentsAdapter.GetDocumentInfo(id, version, true, null, false, true, OptionalAttributesHolder.ExtensibilityServiceCheckOut2, true, false);
                    if (!documentInfoResult.HasResult)
                    {
                        this.RaiseCheckOutErrorEvent(ExtensibilityResult.NotFoundError, raiseEvent);
                        return;
                    }

                    // The server can return a different id than the one requested; a
                    // case-insensitive compare means "abc" and "ABC" count as the same. When they
                    // truly differ, the cached info for the returned id is cleared so later
                    // lookups fetch it fresh.
                    if (!string.Equals(id, documentInfoResult.Result.Id, StringComparison.OrdinalIgnoreCase))
                    {
                        this.documentsAdapter.ClearDocumentInfoCache(documentInfoResult.Result.Id);
                    }

                    // Built from the resolved server document rather than the caller's arguments,
                    // so the opened id and version are those the server returned.
                    var obtainDocumentWorkerRequest = new ObtainDocumentWorkerRequest
                    {
                        Id = documentInfoResult.Result.Id,
                        Version = documentInfoResult.Result.Version,
                        Extension = documentInfoResult.Result.Extension,
                        Mode = ObtainDocumentMode.Checkout,
                        ObtainProcessInitializedPlace = ObtainProcessInitializedPlace.Extensibility,
                        ApiCallBacksData = new ObtainDocumentApiCallBacksData
                        {
                            ProcessDocumentHandler = (sender, eventArgs) => this.RaiseCheckOutEvent(eventArgs, raiseEvent),
                            RaiseEvent = true
                        },
                        AddToRecent = addToRecents,
                        ShowAlreadyOpenedWarningForApiRequests = false
                    };

                    // Success or failure of the open is reported through ProcessDocumentHandler,
                    // which also fills checkOutResult with the file path and document info.
                    this.echoingServiceAdapter.OpenDocument(obtainDocumentWorkerRequest);
                },
                ex =>
                {
                    this.exceptionLogger.Log(ex);
                    this.RaiseCheckOutErrorEvent(ExtensibilityResult.APIError, raiseEvent);
                });
        }

        public ICheckOutResult CheckCheckOut2Result()
        {
            return this.checkOutResult;
        }

        /// <summary>
        /// Downloads a document version into localFolderPath and reports the saved file path. Steps
        /// run in order: authenticate, resolve the document, check DLP when needed, notify the UI,
        /// then download.
        /// </summary>
        [JournalMethod]
        public void Download2(string localFolderPath, [JournalParameter(Name = "doc id")] string id, [JournalParameter(Name = "doc version")] int? version, bool addToRecents, bool raiseEvent)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { localFolderPath, id, version, addToRecents, raiseEvent }
            });

            this.downloadResult = new DownloadResult();
            this.taskFactoryHelper.StartNew(
                () =>
                {
                    // Authentication failures are reported with no file path and no document info.
                    if (!this.TryAuthenticate(operationResult => this.RaiseDownloadEvent(operationResult, null, null, raiseEvent)))
                    {
                        return;
                    }

                    var documentInfoResult = this.documentsAdapter.GetDocumentInfo(id, version, true, null, false, true, OptionalAttributesHolder.ExtensibilityServiceDownload2, true, false);
                    if (!documentInfoResult.HasResult)
                    {
                        this.RaiseDownloadEvent(ExtensibilityResult.NotFoundError, null, null, raiseEvent);
                        return;
                    }

                    // Downloading into the echoing folder itself skips the DLP check; any other
                    // folder needs the Download rule to pass. The string compare is ordinal and
                    // case-sensitive, so a path differing only in letter case is treated as
                    // another folder.
                    if (!this.echoingSettingsAdapter.EchoingFolderPath.Equals(localFolderPath))
                    {
                        // The caller's requested version, which may be null, is checked here, not
                        // the version the server resolved.
                        var result = this.dlpRuleChecker.CheckRule(new EnvelopeIdDescription { StringRepresentation = documentInfoResult.Result.Id, VersionNumber = version }, DlpRules.Download);
                        if (!result.Result.HasPassed)
                        {
                            // GetSupportedResult adapts the DLP error code to the features the
                            // connected client supports.
                            this.RaiseDownloadEvent(ExtensibilityResult.DlpError.GetSupportedResult(this.SupportedFeaturesInfo), null, null, raiseEvent);
                            return;
                        }
                    }

                    if (!string.Equals(id, documentInfoResult.Result.Id, StringComparison.OrdinalIgnoreCase))
                    {
                        this.documentsAdapter.ClearDocumentInfoCache(documentInfoResult.Result.Id);
                    }

                    // A status notification is pushed before the download starts, so the UI shows
                    // progress even if the download then fails.
                    var notifyModel = new NotifyStatusModel
                    {
                        Id = documentInfoResult.Result.Id,
                        Version = documentInfoResult.Result.Version,
                        VersionLabel = documentInfoResult.Result.VersionLabel,
                        Name = documentInfoResult.Result.Name,
                        Extension = documentInfoResult.Result.Extension,
                        IsVersionSpecific = true,
                        IsTopMostWindow = true,
                        Status = NotificationStatus.Info,
                        Message = Resources.DownloadDocument
                    };

                    this.globalEvents.Push(
                        new DocumentStatusMessage
                        {
                            Model = notifyModel
                        });

                    // The document cache manager performs the actual download; an empty or null
                    // path in its result counts as failure.
                    var downloadDocumentResult = this.fileCacheManager.DownloadDocument(localFolderPath, documentInfoResult.Result, addToRecents);
                    var filePath = downloadDocumentResult.Result;

                    if (string.IsNullOrEmpty(filePath))
                    {
                        // Failure still returns the resolved document info, so callers can
                        // identify which document could not be downloaded.
                        this.RaiseDownloadEvent(ExtensibilityResult.APIError, null, documentInfoResult.Result.ToExtensibilityDocumentInfo(), raiseEvent);
                        return;
                    }

                    this.RaiseDownloadEvent(ExtensibilityResult.Success, filePath, documentInfoResult.Result.ToExtensibilityDocumentInfo(), raiseEvent);
                },
                ex =>
                {
                    this.exceptionLogger.Log(ex);
                    this.RaiseDownloadEvent(ExtensibilityResult.APIError, null, null, raiseEvent);
                });
        }

        public IDownloadResult CheckDownload2Result()
        {
            return this.downloadResult;
        }

        /// <summary>
        /// Updates profile attributes of a document on the server. It merges the supplied
        /// attributes with the current profile and cabinet definitions, applies DLP and read-only
        /// checks, then saves and returns the updated profile.
        /// </summary>
        [JournalMethod]
        public void EditProfile2([JournalParameter(Name = "doc id")] string docId, IProfileAttributesCollection attributes, bool raiseEvent = true)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { docId, attributes, raiseEvent }
            });

            this.editProfileResult = new EditProfileResult();
            this.taskFactoryHelper.StartNew(
                () =>
                {
                    if (!this.TryAuthenticate(operationResult => this.RaiseEditProfileResult(raiseEvent, operationResult, documentId: docId)))
                    {
                        return;
                    }

                    // An empty or missing attribute collection is rejected as APIError; unlike the
                    // later failures, no document id is reported with it.
                    if (attributes == null || attributes.Count == 0)
                    {
                        this.RaiseEditProfileResult(raiseEvent, ExtensibilityResult.APIError);
                        return;
                    }

                    var documentInfoResult = this.documentsAdapter.GetDocumentInfo(docId, optionalAttributes: OptionalAttributesHolder.ExtensibilityServiceGetDocumentInfo);
                    if (!documentInfoResult.HasResult)
                    {
                        this.RaiseEditProfileResult(raiseEvent, ExtensibilityResult.NotFoundError, docId);
                        return;
                    }

                    // Cabinet metadata provides the attribute definitions that
                    // PrepareProfileToUpdate needs to interpret the supplied values.
                    var cabinetMetadataResult = this.documentsAdapter.GetMetadata(documentInfoResult.Result.CabinetId, null);

                    if (!cabinetMetadataResult.HasResult)
                    {
                        this.RaiseEditProfileResult(raiseEvent, ExtensibilityResult.APIError, docId);
                        return;
                    }

                    // Handed to PrepareProfileToUpdate so that helper can report a result through
                    // the same event and result object.
                    var editCallBack = new Action<ExtensibilityResult, string, IProfileAttributesCollection>((result, documentId, attributesCollection) => this.RaiseEditProfileResult(raiseEvent, result, documentId, attributesCollection));
                    // Whether attributes may be filed to closed values is decided per cabinet and
                    // passed both to the merge step and to SetDocumentProfile.
                    var filingToClosedIsAllowed = LocationMetadataLoadingHelper.CheckFilingToClosedAttributesAllowed(documentInfoResult.Result.CabinetId, this.documentsAdapter);

                    var attributesToUpdate = ProfileAttributeDataHelper.PrepareProfileToUpdate(
                        this.documentsAdapter,
                        this.viewModelFactory,
                        editCallBack,
                        documentInfoResult.Result.ProfileAttributes,
                        attributes,
                        cabinetMetadataResult.Result.ProfileAttributes.Select(i => i.Definition).ToList(),
                        documentInfoResult.Result.CabinetId,
                        docId,
                        filingToClosedIsAllowed);

                    this.promptIfEmptyHelper.UpdateTreatAsRequired(attributesToUpdate, documentInfoResult.Result.CabinetId, documentInfoResult.Result.HasAdminPermision, false);

                    // When PrepareProfileToUpdate returns null, this method reports nothing
                    // further itself; any report on that path comes through editCallBack.
                    if (attributesToUpdate != null)
                    {
                        // Changing workspace attributes moves the document to another workspace,
                        // so the Move DLP rule must pass first.
                        if (ProfileAttributesHelper.CheckThatWorkspaceAttributesWillBeOverriding(attributesToUpdate, documentInfoResult.Result.ProfileAttributes))
                        {
                            var result = this.dlpRuleChecker.CheckRule(new EnvelopeIdDescription { StringRepresentation = documentInfoResult.Result.Id }, DlpRules.Move);
                            if (!result.Result.HasPassed)
                            {
                                this.RaiseEditProfileResult(raiseEvent, ExtensibilityResult.DlpError.GetSupportedResult(this.SupportedFeaturesInfo), docId);
                                return;
                            }
                        }

                        // A failed cabinet lookup gives a null admin flag, which counts as not an
                        // admin, so read-only attributes stay protected.
                        var isAdmin = this.documentsAdapter.GetCabinetInfo(documentInfoResult.Result.CabinetId).ToResult()?.IsUserCabinetAdmin;
                        if (!ProfileAttributesHelper.CheckReadOnlyAttributesCanBeChanged(attributesToUpdate, documentInfoResult.Result.ProfileAttributes, isAdmin ?? false))
                        {
                            this.RaiseEditProfileResult(raiseEvent, ExtensibilityResult.APIError, docId);
                            return;
                        }

                        var setProfileResult = this.documentsAdapter.SetDocumentProfile(documentInfoResult.Result.Id, attributesToUpdate, allowClosedAttributes: filingToClosedIsAllowed);
                        // On success the reported attributes are read back from the server rather
                        // than echoing the request; on failure the attributes are null, which
                        // RaiseEditProfileResult replaces with an empty collection.
                        this.RaiseEditProfileResult(
                            raiseEvent,
                            setProfileResult.IsSuccessful ? ExtensibilityResult.Success : ExtensibilityResult.APIError,
                            docId,
                            setProfileResult.IsSuccessful ? ProfileAttributeDataHelper.GetUpdatedDocumentProfile(this.documentsAdapter, docId, attributesToUpdate) : null);
                    }
                },
                ex =>
                {
                    this.exceptionLogger.Log(ex);
                    this.RaiseEditProfileResult(raiseEvent, ExtensibilityResult.APIError, docId);
                });
        }

        public IEditProfileResult CheckEditProfile2Result()
        {
            return this.editProfileResult;
        }

        /// <summary>
        /// Imports local files as new documents or new versions, one request at a time. Each
        /// rejected request is recorded and reported on its own, then the loop moves on. A final
        /// finished event carries the overall result and every recorded per-request result.
        /// </summary>
        [JournalMethod]
        public void Import2(IImportDocumentsRequestCollection importRequests, bool raiseEvent = true)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { importRequests, raiseEvent }
            });

            this.importDocumentResult = new DocumentsImportFinishedResult();
            this.taskFactoryHelper.StartNew(
                () =>
                {
                    if (!this.TryAuthenticate(operationResult => this.RaiseDocumentsImportFinishedEvent(new DocumentsImportFinishedEventArg(operationResult, null), raiseEvent)))
                    {
                        return;
                    }

                    var resultsCollection = new ImportDocumentsResultCollection();
                    // Stays Success only when no request fails; each failure overwrites it, so it
                    // holds the code of the last failing request, for example DlpError if that was
                    // the last one.
                    var importResult = ExtensibilityResult.Success;

                    // Passed to ConfigureImportCommand so requests that reach the save command
                    // report through DocumentImported2Event, still gated by raiseEvent.
                    void DocumentImportCallBack(object sender, IDocumentImportedEventArg arg)
                    {
                        if (raiseEvent)
                        {
                            this.DocumentImported2Event?.Invoke(sender, arg);
                        }
                    }

                    foreach (IImportDocumentRequest importRequest in importRequests)
                    {
                        // A request needs a local path and at least one target: a cabinet, an
                        // existing document or a container. A path with only a DocumentId is
                        // valid; a path with no ids, or ids but no path, is rejected.
                        if (string.IsNullOrWhiteSpace(importRequest.LocalDocumentPath)
                            || (string.IsNullOrWhiteSpace(importRequest.CabinetId)
                            && string.IsNullOrWhiteSpace(importRequest.DocumentId)
                            && string.IsNullOrWhiteSpace(importRequest.ContainerId)))
                        {
                            ExtensibilityTracingHelper.WriteIfEnabled($"Import request is invalid. Request: {importRequest}");
                            this.RaiseDocumentImportedEvent(
                                new DocumentImportedEventArg(new ImportDocumentResult(ExtensibilityResult.APIError, null, importRequest)),
                                resultsCollection,
                                raiseEvent);
                            importResult = ExtensibilityResult.APIError;
                            continue;
                        }

                        try
                        {
                            // Starts from the requested cabinet but is replaced by the existing
                            // document's cabinet when a DocumentId is given, so metadata comes
                            // from where the document actually lives.
                            var cabinetId = importRequest.CabinetId;
                            var documentInfo = ExtensibilityProvider.GetDocumentInfoByImportRequest(this.documentsAdapter, importRequest);

                            if (!string.IsNullOrWhiteSpace(importRequest.DocumentId))
                            {
                                if (documentInfo == null)
                                {
                                    ExtensibilityTracingHelper.WriteIfEnabled($"Importing document not found. Request: {importRequest}");
                                    this.RaiseDocumentImportedEvent(
                                        new DocumentImportedEventArg(new ImportDocumentResult(ExtensibilityResult.NotFoundError, null, importRequest)),
                                        resultsCollection,
                                        raiseEvent);
                                    // The per-request result is NotFoundError, but the overall
                                    // import result is still recorded as APIError.
                                    importResult = ExtensibilityResult.APIError;
                                    continue;
                                }

                                cabinetId = documentInfo.CabinetId;
                            }

                            // Unless a new version is explicitly requested, importing over a
                            // document that is already open locally is refused.
                            if (!importRequest.CreateNewVersion && ExtensibilityProvider.CheckIfDocumentAlreadyOpened(this.echoingDataAdapter, this.echoingServiceAdapter, documentInfo))
                            {
                                ExtensibilityTracingHelper.WriteIfEnabled($"Importing document already opened by renviDex. Request: {importRequest}");
                                this.RaiseDocumentImportedEvent(
                                    new DocumentImportedEventArg(new ImportDocumentResult(ExtensibilityResult.APIError, null, importRequest)),
                                    resultsCollection,
                                    raiseEvent);
                                importResult = ExtensibilityResult.APIError;
                                continue;
                            }

                            // A brand-new document with no supplied attributes gets an empty
                            // collection; for an existing document, missing attributes stay null.
                            // The last argument tells the metadata helper whether the caller
                            // supplied attributes.
                            var emptyAttributesResult = documentInfo == null ? new ProfileAttributesCollection() : null;

                            var localCabinetMetaData = ProfileAttributeDataHelper.RetrieveCabinetMetaData(this.documentsAdapter, cabinetId, importRequest.ProfileAttributes ?? emptyAttributesResult, importRequest.ProfileAttributes != null);

                            // Marks which attributes must be treated as required, with isNew true
                            // because this is an import. Missing document info counts as no admin
                            // permission.
                            localCabinetMetaData.NullCheck(i => this.promptIfEmptyHelper.UpdateTreatAsRequired(i.ProfileAttributes, cabinetId, documentInfo?.HasAdminPermision ?? false, true));

                            // When metadata is null, NullCheck returns its default of false, so
                            // validation is skipped rather than failing the request.
                            if (localCabinetMetaData.NullCheck(i => !ValidationHelper.ValidateProfileAttributes(i.ProfileAttributes, false), false))
                            {
                                ExtensibilityTracingHelper.WriteIfEnabled($"Importing document has invalid profile attributes. Request: {importRequest}");
                                this.RaiseDocumentImportedEvent(
                                    new DocumentImportedEventArg(new ImportDocumentResult(ExtensibilityResult.APIError, null, importRequest)),
                                    resultsCollection,
                                    raiseEvent);
                                importResult = ExtensibilityResult.APIError;
                                continue;
                            }

                            var saveModel = ExtensibilityProvider.CreateSaveModel(importRequest.LocalDocumentPath, documentInfo, importRequest, localCabinetMetaData, importRequest.AddToRecents);

                            // The local file name may encode the id of the document it was taken
                            // from; when it does, that document is loaded for the copy check
                            // below.
                            var importedDocId = FileNameNormalization.GetDocumentIdFromFileName(importRequest.LocalDocumentPath);

                            if (!string.IsNullOrEmpty(importedDocId))
                            {
                                var documentInfoForImported = this.documentsAdapter.GetDocumentInfo(importedDocId, optionalAttributes: OptionalAttributesHolder.ExtensibilityProviderGetDocumentInfoByImport).ToResult();
                                // Reusing a file that belongs to a different document, or
                                // importing it under a different name, counts as copying that
                                // document. The Copy DLP rule must then pass.
                                if (documentInfoForImported != null && (!documentInfoForImported.Identifier.Equals(importRequest.DocumentId) || (!string.IsNullOrEmpty(importRequest.DocumentName) && !documentInfoForImported.Name.Equals(importRequest.DocumentName))))
                                {
                                    var result = this.dlpRuleChecker.CheckRule(new EnvelopeIdDescription { StringRepresentation = documentInfoForImported.Id }, DlpRules.Copy);
                                    if (!result.Result.HasPassed)
                                    {
                                        ExtensibilityTracingHelper.WriteIfEnabled($"Importing document has prohibited copy action by DLP. Request: {importRequest}");
                                        this.RaiseDocumentImportedEvent(
                                            new DocumentImportedEventArg(new ImportDocumentResult(ExtensibilityResult.DlpError.GetSupportedResult(this.SupportedFeaturesInfo), null, importRequest)),
                                            resultsCollection,
                                            raiseEvent);
                                        importResult = ExtensibilityResult.DlpError.GetSupportedResult(this.SupportedFeaturesInfo);
                                        continue;
                                    }
                                }
                            }

                            if (documentInfo != null)
                            {
                                // Takes the LinkedId of the first workspace attribute on the
                                // existing document; when none exists, the value is null.
                                var linkedAttrDefinition = documentInfo.ProfileAttributes.Where(i => i.Definition.IsWorkspaceAttribute || i.Definition.IsWorkspaceOrganizedAttribute).FirstOrDefault(i => i.Definition.IsWorkspaceAttribute)?.Definition.LinkedId;
                                var currentProfileLinkedAttr = documentInfo.ProfileAttributes.FirstOrDefault(x => x.Id == linkedAttrDefinition);
                                var documentProfileAttrs = importRequest.ProfileAttributes != null ? ProfileAttributeDataHelper.GetDocumentAttributesCollection(importRequest.ProfileAttributes)
                                        : new List<NdDocumentAttribute>();
                                var linkedAttrInImportedProfile = documentProfileAttrs.FirstOrDefault(x => x.Id == linkedAttrDefinition);

                                // A Move DLP check is needed when a supplied attribute with the
                                // same id as a workspace or workspace-organized attribute has a
                                // different value, or when the linked attribute's value changes.
                                // For example, existing "Client"="A" and request "Client"="B"
                                // trigger the check. When both linked lookups find nothing, both
                                // values are null and the second condition is false.
                                if (documentInfo.ProfileAttributes.Where(i => i.Definition.IsWorkspaceAttribute || i.Definition.IsWorkspaceOrganizedAttribute).Any(attr => documentProfileAttrs.Any(x => !string.Equals(x.Value, attr.Value) && x.Id.Equals(attr.Id)))
                                    || currentProfileLinkedAttr?.Value != linkedAttrInImportedProfile?.Value)
                                {
                                    var result = this.dlpRuleChecker.CheckRule(new EnvelopeIdDescription { StringRepresentation = documentInfo.Identifier, VersionNumber = documentInfo.Version }, DlpRules.Move);
                                    if (!result.Result.HasPassed)
                                    {
                                        ExtensibilityTracingHelper.WriteIfEnabled($"Importing document has prohibited move action by DLP. Request: {importRequest}");
                                        this.RaiseDocumentImportedEvent(
                                            new DocumentImportedEventArg(new ImportDocumentResult(ExtensibilityResult.DlpError.GetSupportedResult(this.SupportedFeaturesInfo), null, importRequest)),
                                            resultsCollection,
                                            raiseEvent);
                                        importResult = ExtensibilityResult.DlpError.GetSupportedResult(this.SupportedFeaturesInfo);
                                        continue;
                                    }
                                }
                            }

                            // A null save result rejects only this request; the loop continues
                            // with the next one.
                            var apiSaveResult = this.echoingServiceAdapter.Save(saveModel).ToResultOrException();

                            if (apiSaveResult == null)
                            {
                                this.RaiseDocumentImportedEvent(
                                    new DocumentImportedEventArg(new ImportDocumentResult(ExtensibilityResult.APIError, null, importRequest)),
                                    resultsCollection,
                                    raiseEvent);
                                importResult = ExtensibilityResult.APIError;
                                continue;
                            }

                            // The configured command receives the shared results collection and
                            // the per-document callback, so results for requests that get this far
                            // are not added by this method.
                            ExtensibilityProvider.ConfigureImportCommand(this.documentsAdapter, DocumentImportCallBack, importRequest, apiSaveResult, resultsCollection, this);

                            this.commandExecutorHelper.GetExecutor(apiSaveResult).NullCheck(e => e.Execute());
                        }
                        catch (Exception ex)
                        {
                            this.exceptionLogger.Log(ex);
                            this.RaiseDocumentImportedEvent(
                                new DocumentImportedEventArg(new ImportDocumentResult(ExtensibilityResult.APIError, null, importRequest)),
                                resultsCollection,
                                raiseEvent);
                            importResult = ExtensibilityResult.APIError;
                        }
                    }

                    // Raised after every request has been handled, carrying the aggregate result
                    // and all collected per-request results.
                    this.RaiseDocumentsImportFinishedEvent(new DocumentsImportFinishedEventArg(importResult, resultsCollection), raiseEvent);
                },
                e =>
                {
                    this.exceptionLogger.Log(e);
                    // Only exceptions outside the per-request handling reach here; the finished
                    // event then carries no results collection.
                    this.RaiseDocumentsImportFinishedEvent(new DocumentsImportFinishedEventArg(ExtensibilityResult.APIError, null), raiseEvent);
                });
        }

        public IDocumentsImportFinishedResult CheckDocumentsImportFinishedResult()
        {
            return this.importDocumentResult;
        }

        /// <summary>
        /// Saves a locally echoed file back to the server; the work after authentication is
        /// delegated to ExtensibilityProvider.SaveContent.
        /// </summary>
        [JournalMethod]
        public void Save2([JournalParameter(Name = "file")] string fullFilePath, bool addToRecents = true, bool autoLogin = true, bool raiseEvent = true)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fullFilePath, addToRecents, autoLogin, raiseEvent }
            });
            this.saveOperationResult = new SaveResult();
            this.taskFactoryHelper.StartNew(
                () =>
                {
                    // On authentication failure the result is populated through the same helper
                    // used for save outcomes, so save results are built in one place.
                    if (!this.TryAuthenticate(operationResult => SaveOperationHelper.PopulateSaveResult(this, this.asyncEventHelper, this.Save2ResultEvent, this.saveOperationResult, operationResult, fullFilePath, raiseEvent: raiseEvent), autoLogin: autoLogin))
                    {
                        return;
                    }

                    // The session credentials, authentication state and the save event delegate as
                    // it stands at this moment are all passed on; SaveContent is responsible for
                    // reporting the outcome.
                    ExtensibilityProvider.SaveContent(this, this.echoingServiceAdapter, this.documentsAdapter, this.asyncEventHelper, this.commandExecutorHelper, this.Save2ResultEvent, this.saveOperationResult, this.SessionClientId, this.SessionClientSecret, fullFilePath, addToRecents, raiseEvent, this.IsAuthenticated, this.extensibilityDataAdapter);
                },
                ex =>
                {
                    this.exceptionLogger.Log(ex);
                    SaveOperationHelper.PopulateSaveResult(this, this.asyncEventHelper, this.Save2ResultEvent, this.saveOperationResult, ExtensibilityResult.APIError, fullFilePath, raiseEvent: raiseEvent);
                });
        }

        public ISaveResult CheckSave2Result()
        {
            return this.saveOperationResult;
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the inherited
        /// SetAuthorizationContext, so callers holding the interface can set the context.
        /// </summary>
        void IExtensibilityServiceProxy2.SetAuthorizationContext(IAuthorizationContext context)
        {
            this.SetAuthorizationContext(context);
        }

        /// <summary>
        /// Shared shape of every Raise method: when raiseEvent is set, build the argument, trace it
        /// and hand the invocation to asyncEventHelper with a guard that reads the event at
        /// invocation time, so handlers removed in between are not called.
        /// </summary>
        private void RaiseCheckInEvent(ExtensibilityResult result, bool raiseEvent)
        {
            if (raiseEvent)
            {
                var eventArg = new CheckInEventArg(result);
                this.CheckIn2ResultEvent.TraceEvent(typeof(CheckInEventArg), eventArg);
                this.asyncEventHelper.RaiseAsyncEvent(
                    () => this.CheckIn2ResultEvent != null,
                    () => this.CheckIn2ResultEvent.Invoke(this, eventArg));
            }

            // The polled result is filled whether or not the event was raised; the
            // null-conditional only matters if no result object exists yet.
            this.checkInResult?.InitializeResult(result);
        }

        /// <summary>
        /// Used for failures before the open request is issued, where no file path, document info
        /// or read-only flag exists.
        /// </summary>
        private void RaiseCheckOutErrorEvent(ExtensibilityResult result, bool raiseEvent)
        {
            if (raiseEvent)
            {
                var eventArg = new ProcessDocumentEventArg(result);
                this.CheckOut2ResultEvent.TraceEvent(typeof(ProcessDocumentEventArg), eventArg);
                this.asyncEventHelper.RaiseAsyncEvent(
                    () => this.CheckOut2ResultEvent != null,
                    () => this.CheckOut2ResultEvent.Invoke(this, eventArg));
            }

            this.checkOutResult?.InitializeResult(result);
        }

        /// <summary>
        /// Receives the open outcome from ObtainDocumentApiCallBacksData; the event argument
        /// produced by the open process is forwarded unchanged.
        /// </summary>
        private void RaiseCheckOutEvent(IProcessDocumentEventArg eventArg, bool raiseEvent)
        {
            if (raiseEvent)
            {
                this.CheckOut2ResultEvent.TraceEvent(typeof(ProcessDocumentEventArg), eventArg);
                this.asyncEventHelper.RaiseAsyncEvent(
                    () => this.CheckOut2ResultEvent != null,
                    () => this.CheckOut2ResultEvent.Invoke(this, eventArg));
            }

            // The argument's Result is cast to ExtensibilityResult, so both enums must keep
            // matching values.
            this.checkOutResult?.InitializeResult((ExtensibilityResult)eventArg.Result, eventArg.FilePath, eventArg.DocumentInfo, eventArg.IsReadOnly);
        }

        /// <summary>
        /// documentInfo is null on authentication, lookup and DLP failures and set once the
        /// document has been resolved.
        /// </summary>
        private void RaiseDownloadEvent(ExtensibilityResult result, string filePath, ZentaNor.Client.COM.Models.DocumentInfo documentInfo, bool raiseEvent)
        {
            if (raiseEvent)
            {
                var eventArg = new DownloadEventArg(result, filePath, documentInfo);
                this.Download2ResultEvent.TraceEvent(typeof(DownloadEventArg), eventArg);
                this.asyncEventHelper.RaiseAsyncEvent(
                    () => this.Download2ResultEvent != null,
                    () => this.Download2ResultEvent.Invoke(this, eventArg));
            }

            this.downloadResult?.InitializeResult(result, filePath, documentInfo);
        }

        /// <summary>
        /// A null attribute collection is replaced by an empty one for both the event and the
        /// polled result, so consumers never see a null collection.
        /// </summary>
        private void RaiseEditProfileResult(bool raiseEvent, ExtensibilityResult result, string documentId = null, IProfileAttributesCollection attributes = null)
        {
            if (raiseEvent)
            {
                var eventArg = new EditProfileEventArg(result, documentId, attributes ?? new ProfileAttributesCollection());
                this.EditProfile2ResultEvent.TraceEvent(typeof(EditProfileEventArg), eventArg);
                this.asyncEventHelper.RaiseAsyncEvent(
                    () => this.EditProfile2ResultEvent != null,
                    () => this.EditProfile2ResultEvent.Invoke(this, eventArg));
            }

            this.editProfileResult?.InitializeResult(result, documentId, attributes ?? new ProfileAttributesCollection());
        }

        private void RaiseDocumentsImportFinishedEvent(DocumentsImportFinishedEventArg eventArg, bool raiseEvent)
        {
            if (raiseEvent)
            {
                this.DocumentsImportFinished2Event.TraceEvent(typeof(DocumentsImportFinishedEventArg), eventArg);
                this.asyncEventHelper.RaiseAsyncEvent(
                    () => this.DocumentsImportFinished2Event != null,
                    () => this.DocumentsImportFinished2Event.Invoke(this, eventArg));
            }

            // Unlike the other Raise methods, this dereferences importDocumentResult without a
            // null check, relying on Import2 having set it before starting the task.
            this.importDocumentResult.InitializeResult((ExtensibilityResult)eventArg.Result, eventArg.ImportResult);
        }

        /// <summary>
        /// Records a single import request's result. It is added to the shared collection before
        /// the event check, so the finished result contains it even when events are off; no polled
        /// result object is updated here.
        /// </summary>
        private void RaiseDocumentImportedEvent(DocumentImportedEventArg eventArg, IImportDocumentsResultCollection resultsCollection, bool raiseEvent)
        {
            resultsCollection.Add(eventArg.ImportResult);
            if (raiseEvent)
            {
                this.DocumentImported2Event.TraceEvent(typeof(DocumentImportedEventArg), eventArg);
                this.asyncEventHelper.RaiseAsyncEvent(
                    () => this.DocumentImported2Event != null,
                    () => this.DocumentImported2Event.Invoke(this, eventArg));
            }
        }
    }
}
