/*
 * Imports documents from local files into cabinets, either as new documents or as new versions of
 * existing ones, for extensibility callers. Import3 does the work on a background task: it
 * authenticates, then for each request it validates the request, checks open-state, profile
 * attributes and DLP rules, saves, and runs the after-save command. Each request's outcome is
 * added to a shared result collection and can be raised as a per-document event. When the batch
 * ends, an aggregate result is raised as an event and also stored in a holder that
 * CheckDocumentsImportFinishedResult3 returns for callers that poll instead of subscribing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;
using DlpRules = ZentaNor.Rest.Contracts.Enums.V2.DlpRules;
using ValidationHelper = ZentaNor.Client.Common.Contracts.ValidationHelper;

namespace ZentaNor.Client.Extensibility
{
    public class ExtensibilityServiceProxy5 : Common.Contracts.AutorizationContextBase, IExtensibilityServiceProxy5
    {
        private readonly AsyncEventHelper asyncEventHelper;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IZentaNorAdapter zentaNorAdapter;
        private readonly IEchoingDataAdapter echoingDataAdapter;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IPromptIfEmptyHelper promptIfEmptyHelper;
        private readonly IDlpRuleChecker dlpRuleChecker;
        private readonly CommandExecutorHelper commandExecutorHelper;
        /// <summary>
        /// Holder for the outcome of the latest Import3 batch. Import3 replaces it on every call
        /// and RaiseDocumentsImportFinishedResult fills it, so it is null until Import3 is first
        /// called.
        /// </summary>
        private IDocumentsImportFinishedResult3 documentsImportFinishedResult3;

        /// <summary>
        /// Only stores the collaborators; offlineModeManager goes to the base class, which
        /// TryAuthenticate in Import3 relies on.
        /// </summary>
        public ExtensibilityServiceProxy5(AsyncEventHelper asyncEventHelper,
            ITaskFactoryHelper taskFactoryHelper,
            IExceptionLogger exceptionLogger,
            IZentaNorAdapter zentaNorAdapter,
            IEchoingDataAdapter echoingDataAdapter,
            IEchoingServiceAdapter echoingServiceAdapter,
            IPromptIfEmptyHelper promptIfEmptyHelper,
            IDlpRuleChecker dlpRuleChecker,
            CommandExecutorHelper commandExecutorHelper,
            IOfflineModeManager offlineModeManager) : base(offlineModeManager)
        {
            this.asyncEventHelper = asyncEventHelper;
            this.taskFactoryHelper = taskFactoryHelper;
            this.exceptionLogger = exceptionLogger;
            this.zentaNorAdapter = zentaNorAdapter;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.echoingDataAdapter = echoingDataAdapter;
            this.promptIfEmptyHelper = promptIfEmptyHelper;
            this.dlpRuleChecker = dlpRuleChecker;
            this.commandExecutorHelper = commandExecutorHelper;
        }

        /// <summary>
        /// Raised when <see cref="ExtensibilityServiceProxy5.Import3"/> closes current message
        /// fully completing after save action.
        /// </summary>
        public event DocumentImportedEvent3Handler DocumentImported3Event;

        /// <summary>
        /// Raised when all documents finished importing
        /// </summary>
        public event DocumentsImportFinishedEvent3Handler DocumentsImportFinished3Event;

        /// <inheritdoc />
        [JournalMethod]
        public IDocumentsImportFinishedResult3 CheckDocumentsImportFinishedResult3()
        {
            // Returns the holder created by the most recent Import3, which may not be filled yet
            // while that batch is still running on its background task.
            return documentsImportFinishedResult3;
        }

        /// <inheritdoc />
        [JournalMethod]
        public void Import3(IImportDocumentsRequestCollection2 importRequests, bool raiseEvent = true)
        {
            // Replaced before the task starts, so a poll made right after Import3 returns gets the
            // new, not yet initialized holder rather than the previous batch's result.
            documentsImportFinishedResult3 = new DocumentsImportFinishedResult3();
            // Used only when authentication fails; it ends the batch with no result collection, so
            // no per-document results exist in that case.
            Action<ExtensibilityResult> closeMessageAction = operationResult => RaiseDocumentsImportFinishedResult(operationResult, null, raiseEvent);
            taskFactoryHelper.StartNew(() =>
                {
                    if (!TryAuthenticate(closeMessageAction))
                    {
                        return;
                    }

                    ImportDocumentsResultCollection2 resultCollection = new ImportDocumentsResultCollection2();
                    ExtensibilityResult result = ExtensibilityResult.Success;

                    // Each request is handled on its own: a failure records that request's result
                    // and moves on with continue, so one bad request does not stop the rest of the
                    // batch.
                    foreach (IImportDocumentRequest2 request in importRequests)
                    {
                        // Because && binds tighter than ||, a request is invalid when its local
                        // path is blank, or when cabinet, document and container ids are all
                        // blank. For example, a path with only a ContainerId passes this check.
                        if (string.IsNullOrWhiteSpace(request.LocalDocumentPath) || string.IsNullOrWhiteSpace(request.CabinetId) && string.IsNullOrWhiteSpace(request.DocumentId) && string.IsNullOrWhiteSpace(request.ContainerId))
                        {
                            ExtensibilityTracingHelper.WriteIfEnabled($"Import request is invalid. Request: {request}");
                            RaiseDocumentImportedEvent(new DocumentImportedEventArg3(new ImportDocumentResult2(ExtensibilityResult.InvalidRequest, null, request)), resultCollection, raiseEvent);
                            result = ExtensibilityResult.InvalidRequest;
                            continue;
                        }

                        try
                        {
                            var cabinetId = request.CabinetId;

                            var documentInfo = ExtensibilityProvider.GetDocumentInfoByImportRequest(zentaNorAdapter, (IImportDocumentRequest)request);
                            // When a DocumentId is given, the request targets an existing
                            // document, so it must be found and its own cabinet overrides the
                            // request's CabinetId.
                            if (!string.IsNullOrWhiteSpace(request.DocumentId))
                            {
                                if (documentInfo == null)
                                {
                                    ExtensibilityTracingHelper.WriteIfEnabled($"Importing document not found. Request: {request}");
                                    RaiseDocumentImportedEvent(new DocumentImportedEventArg3(new ImportDocumentResult2(ExtensibilityResult.OperationFailed, null, request)), resultCollection, raiseEvent);
                                    // The per-document event reports OperationFailed here, while
                                    // the batch result is set to InvalidRequest.
                                    result = ExtensibilityResult.InvalidRequest;
                                    continue;
                                }

                                cabinetId = documentInfo.CabinetId;
                            }

                            // The open-document check is skipped only when both CreateNewVersion
                            // and CreateSubVersion are true; with either one false it runs.
                            if (!request.CreateNewVersion || !request.CreateSubVersion)
                            {
                                var checkIfDocOpenedByNdo = ExtensibilityProvider.CheckIfDocumentAlreadyOpened(echoingDataAdapter, echoingServiceAdapter, documentInfo);
                                if (checkIfDocOpenedByNdo)
                                {
                                    ExtensibilityTracingHelper.WriteIfEnabled($"Importing document already opened by renviDex. Request: {request}");
                                    RaiseDocumentImportedEvent(new DocumentImportedEventArg3(new ImportDocumentResult2(ExtensibilityResult.FileIsOpenedByNdo, null, request)), resultCollection, raiseEvent);
                                    result = ExtensibilityResult.InvalidRequest;
                                    continue;
                                }
                            }

                            // An empty collection is used only for a new document (documentInfo
                            // null) with no attributes in the request; for an existing document it
                            // stays null. The third argument tells the helper whether the request
                            // supplied its own attributes.
                            ProfileAttributesCollection profileAttributes = documentInfo is null ? new ProfileAttributesCollection() : null;

                            var cabinetMetadata = ProfileAttributeDataHelper.RetrieveCabinetMetaData(zentaNorAdapter, cabinetId,
                                                                                                     request.ProfileAttributes ?? profileAttributes,
                                                                                                     request.ProfileAttributes != null);
                            // NullCheck runs the lambda only when metadata was returned.
                            // Required-if-empty flags are updated before validation so that they
                            // take part in the check below.
                            cabinetMetadata.NullCheck(i => promptIfEmptyHelper.UpdateTreatAsRequired(i.ProfileAttributes, cabinetId, documentInfo?.HasAdminPermision ?? false, true));
                            if (cabinetMetadata.NullCheck(i => !ValidationHelper.ValidateProfileAttributes(i.ProfileAttributes, false)))
                            {
                                ExtensibilityTracingHelper.WriteIfEnabled($"Importing document has invalid profile attributes. Request: {request}");
                                RaiseDocumentImportedEvent(new DocumentImportedEventArg3(new ImportDocumentResult2(ExtensibilityResult.InvalidRequest, null, request)), resultCollection, raiseEvent);
                                result = ExtensibilityResult.InvalidRequest;
                                continue;
                            }

                            var saveModel = ExtensibilityProvider.CreateSaveModel(request.LocalDocumentPath, documentInfo, (IImportDocumentRequest)request, cabinetMetadata,
                                                                                  request.AddToRecents);

                            // A sub-version only makes sense for an existing document, so a new
                            // document is always saved with IsSubVersion false.
                            saveModel.IsSubVersion = documentInfo == null ? false : request.CreateSubVersion;

                            // The local file name can carry the id of a document it was taken
                            // from. If that id resolves to a document other than the one targeted,
                            // or the request renames it, the import counts as a copy of that
                            // source document.
                            var identifier = FileNameNormalization.GetDocumentIdFromFileName(request.LocalDocumentPath);
                            if (!string.IsNullOrEmpty(identifier))
                            {
                                var currentDocumentInfo = zentaNorAdapter.GetDocumentInfo(identifier, null, false, null, false, true,
                                                                                              OptionalAttributesHolder.ExtensibilityProviderGetDocumentInfoByImport)
                                                                             .ToResult();
                                // Example: a file whose name resolves to document A, imported with
                                // DocumentId B (or with no DocumentId, since Equals then gets
                                // null), differs in identifier and triggers the copy check on A.
                                if (currentDocumentInfo != null && (!currentDocumentInfo.Identifier.Equals(request.DocumentId)
                                    || (!string.IsNullOrEmpty(request.DocumentName) && !currentDocumentInfo.Name.Equals(request.DocumentName))))
                                {
                                    // The DLP check is awaited synchronously with .Result, which
                                    // blocks this background task until the rule service answers.
                                    var restResult = dlpRuleChecker.CheckRule(new EnvelopeIdDescription() { StringRepresentation = currentDocumentInfo.Id },
                                                                                           DlpRules.Copy)
                                                                                .Result;
                                    if (!restResult.HasPassed)
                                    {
                                        ExtensibilityTracingHelper.WriteIfEnabled($"Importing document has prohibited copy action by DLP. Request: {request.ToString()}");
                                        // The DLP code is passed through GetSupportedResult with
                                        // SupportedFeaturesInfo, so the caller gets a result that
                                        // depends on the features it supports.
                                        RaiseDocumentImportedEvent(new DocumentImportedEventArg3(new ImportDocumentResult2(ExtensibilityResult.AccessRestrictedByDlp.GetSupportedResult(SupportedFeaturesInfo), null, request)),
                                                                   resultCollection,
                                                                   raiseEvent);
                                        result = ExtensibilityResult.AccessRestrictedByDlp.GetSupportedResult(SupportedFeaturesInfo);
                                        continue;
                                    }
                                }
                            }

                            // For an existing document, changing a workspace-related attribute
                            // counts as a move, which has its own DLP rule.
                            if (documentInfo != null)
                            {
                                // Among the workspace and workspace-organized attributes, this
                                // takes the first workspace attribute and uses its LinkedId to
                                // find the linked attribute on both the document and the request.
                                int? linkedAttrId = documentInfo.ProfileAttributes.Where(attr => attr.Definition.IsWorkspaceAttribute || attr.Definition.IsWorkspaceOrganizedAttribute)
                                                                .FirstOrDefault(attr => attr.Definition.IsWorkspaceAttribute)
                                                                ?.Definition.LinkedId;
                                var documentWsAttr = documentInfo.ProfileAttributes.FirstOrDefault(x => x.Id == linkedAttrId);
                                var documentProfileAttrs = request.ProfileAttributes != null ? ProfileAttributeDataHelper.GetDocumentAttributesCollection(request.ProfileAttributes) : new List<NdDocumentAttribute>();
                                var wsAttr = documentProfileAttrs.FirstOrDefault(x => x.Id == linkedAttrId);
                                // A move is detected when a requested attribute with the same Id
                                // as a workspace-related attribute has a different value, or when
                                // the linked attribute's value differs. Leaving the linked
                                // attribute out of a request while the document has a value also
                                // counts, because the value is compared with null.
                                if (documentInfo.ProfileAttributes.Where(attr => attr.Definition.IsWorkspaceAttribute || attr.Definition.IsWorkspaceOrganizedAttribute)
                                                .Any(attr => documentProfileAttrs.Any(x => !string.Equals(x.Value, attr.Value) && x.Id.Equals(attr.Id)))
                                    || (documentWsAttr?.Value != null ? !documentWsAttr.Value.Equals(wsAttr?.Value) : wsAttr?.Value != null))
                                {
                                    // Unlike the copy check, the move check names the document
                                    // version as well as its id.
                                    var restResult = dlpRuleChecker.CheckRule(new EnvelopeIdDescription()
                                    {
                                        StringRepresentation = documentInfo.Id,
                                        VersionNumber = documentInfo.Version
                                    }, DlpRules.Move)
                                    .Result;
                                    if (!restResult.HasPassed)
                                    {
                                        ExtensibilityTracingHelper.WriteIfEnabled($"Importing document has prohibited move action by DLP. Request: {request.ToString()}");
                                        RaiseDocumentImportedEvent(new DocumentImportedEventArg3(new ImportDocumentResult2(ExtensibilityResult.AccessRestrictedByDlp.GetSupportedResult(SupportedFeaturesInfo), null, request)),
                                                                   resultCollection,
                                                                   raiseEvent);
                                        result = ExtensibilityResult.AccessRestrictedByDlp.GetSupportedResult(SupportedFeaturesInfo);
                                        continue;
                                    }
                                }
                            }

                            // A null after-save command means the save produced nothing to run,
                            // and it is reported as an invalid request. Exceptions from the save
                            // fall through to the catch below.
                            var afterSaveCommand = echoingServiceAdapter.Save(saveModel)
                                                                        .ToResultOrException(false);

                            if (afterSaveCommand == null)
                            {
                                RaiseDocumentImportedEvent(new DocumentImportedEventArg3(new ImportDocumentResult2(ExtensibilityResult.InvalidRequest, null, request)), resultCollection,
                                                           raiseEvent);
                                result = ExtensibilityResult.InvalidRequest;
                                continue;
                            }

                            // The callback forwards to DocumentImported3Event only when events are
                            // enabled. It is passed together with the request, the command, the
                            // shared result collection and this proxy, so the import step can
                            // report this document's result.
                            ExtensibilityProvider.ConfigureImportCommand(zentaNorAdapter, (obj, arg) =>
                            {
                                if (raiseEvent)
                                {
                                    DocumentImported3Event?.Invoke(obj, arg);
                                }
                            }, request, afterSaveCommand, resultCollection, this);

                            // The command is executed only when the helper returns an executor for
                            // it; otherwise the save stands with nothing further run.
                            commandExecutorHelper.GetExecutor(afterSaveCommand).NullCheck(e => e.Execute());
                        }
                        catch (Exception ex)
                        {
                            exceptionLogger.Log(ex);
                            RaiseDocumentImportedEvent(new DocumentImportedEventArg3(new ImportDocumentResult2(ExtensibilityResult.InvalidRequest, null, request)), resultCollection, raiseEvent);
                            result = ExtensibilityResult.InvalidRequest;
                        }
                    }

                    // The aggregate result is Success only when no request failed; otherwise it
                    // holds the code of the last failure, since each failure overwrites it.
                    RaiseDocumentsImportFinishedResult(result, resultCollection, raiseEvent);
                },
                e =>
                {
                    exceptionLogger.Log(e);
                    RaiseDocumentsImportFinishedResult(ExtensibilityResult.InvalidRequest, null, raiseEvent);
                });
        }

        /// <summary>
        /// Ends a batch. The event is raised only when raiseEvent is true, but the polling holder
        /// is filled in every case, so callers that turned events off can still read the outcome.
        /// </summary>
        private void RaiseDocumentsImportFinishedResult(ExtensibilityResult extensibilityResult, ImportDocumentsResultCollection2 resultCollection, bool raiseEvent)
        {
            if (raiseEvent)
            {
                DocumentsImportFinishedEventArg3 eventArg = new DocumentsImportFinishedEventArg3(extensibilityResult, resultCollection);
                TraceHelper.TraceEvent(DocumentsImportFinished3Event, typeof(DocumentDeletedShellEventArg), eventArg);
                // The first delegate checks for subscribers when the event is raised, so a batch
                // that ends with no handlers attached raises nothing.
                asyncEventHelper.RaiseAsyncEvent(() => DocumentsImportFinished3Event != null, () => DocumentsImportFinished3Event.Invoke(this, eventArg));
            }

            // The null-conditional guards the window before Import3 has first created a holder.
            documentsImportFinishedResult3?.InitializeResult(extensibilityResult, resultCollection);
        }

        /// <summary>
        /// Records one document's outcome. The result is added to the collection before raiseEvent
        /// is checked, so the final collection lists every request even when no events are raised;
        /// the collection must not be null.
        /// </summary>
        private void RaiseDocumentImportedEvent(DocumentImportedEventArg3 eventArg, IImportDocumentsResultCollection2 resultsCollection, bool raiseEvent)
        {
            resultsCollection.Add(eventArg.ImportResult);

            if (!raiseEvent)
            {
                return;
            }

            TraceHelper.TraceEvent(DocumentImported3Event, typeof(DocumentImportedEventArg3), eventArg);
            asyncEventHelper.RaiseAsyncEvent(() => DocumentImported3Event != null, () => DocumentImported3Event.Invoke(this, eventArg));
        }

        /// <summary>
        /// The explicit interface member only forwards to the base class, which keeps the context
        /// that TryAuthenticate uses in Import3.
        /// </summary>
        void IExtensibilityServiceProxy5.SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
        }
    }
}
