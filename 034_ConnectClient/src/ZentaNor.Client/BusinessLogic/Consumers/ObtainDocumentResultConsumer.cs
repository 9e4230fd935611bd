/*
 * Turns each non-null result from the obtain-document worker into the next step for that request:
 * cancel it, show a dialog, open the local file, or send the changed request back through the
 * echoing facade. ProcessObtainResult first sorts the result by request mode: failed new-version
 * creation, attachment from the document store, plain attachment, or an ordinary document whose
 * server status picks a case. On the way it rewrites the shared request object's Mode and
 * OpenAsNewVersionInfo and keeps three local results: canceled, open read-only, and the
 * extensibility result. These decide whether the file is opened or the Office application is
 * closed and released, and what the API callbacks report. The finished callbacks run last, except
 * on the resend path, which returns early.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Rest.Contracts.Enums;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.COM;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Client.Properties;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;

namespace ZentaNor.Client
{
    /// <summary>
    /// Consumer for plain ObtainDocumentResult payloads; opening files, printing, handling
    /// already-open items and Office application cleanup are inherited from the base consumer.
    /// </summary>
    public class ObtainDocumentResultConsumer : BaseObtainDocumentResultConsumer<ObtainDocumentResult>
    {
        /// <summary>
        /// Shows the checkout, conflict and new-version dialogs; the container below resolves a
        /// fresh view model for each of them.
        /// </summary>
        private readonly IDialogFactory dialogFactory;
        private readonly IInjectionContainer container;
        /// <summary>
        /// Receives the request again whenever the status handling only changes its mode, so the
        /// document is obtained a second time.
        /// </summary>
        private readonly IEchoingClientFacade echoingFacade;
        /// <summary>
        /// Used only to read cabinet settings, which decide whether the dialogs offer the
        /// subversion option.
        /// </summary>
        private readonly IZentaNorAdapter zentaNorAdapter;
        /// <summary>
        /// Raises the API process events asynchronously in RaiseApiCallback.
        /// </summary>
        private readonly AsyncEventHelper asyncEventHelper;

        public ObtainDocumentResultConsumer(IProcessesHelper processHelper, IMessageProvider messageProvider,
            IDialogFactory dialogFactory, IInjectionContainer container, IFileInfoHelper fileHelper,
            ObtainDocumentWorker obtainDocumentWorker, IExceptionLogger exceptionLogger, IEchoingClientFacade echoingFacade,
            IDocumentStarter documentStarter, IFileCacheManager fileCacheManager, AsyncEventHelper asyncEventHelper,
            IEventStream eventStream, IEchoingProcess echoing, IDocumentStatusesAdapter documentStatusesAdapter,
            IUserAdapter userAdapter, IMarshalWrapper marshalWrapper, IMsOfficeApplicationManager msOfficeApplicationManager, IZentaNorAdapter zentaNorAdapter, IEchoingDataAdapter echoingDataAdapter)
            : base(processHelper, messageProvider, documentStarter, eventStream, fileHelper, fileCacheManager, exceptionLogger, echoing, documentStatusesAdapter, userAdapter, marshalWrapper, msOfficeApplicationManager, echoingDataAdapter)
        {
            this.dialogFactory = dialogFactory;
            this.container = container;
            this.echoingFacade = echoingFacade;
            this.asyncEventHelper = asyncEventHelper;
            this.zentaNorAdapter = zentaNorAdapter;
            // Subscribes last, after every field is assigned, so a result that arrives early still
            // finds the dialogs, facade and adapters in place; null results are filtered out and
            // stream errors go to the exception logger.
            obtainDocumentWorker.Where(result => result != null).SubscribeSafe(ProcessObtainResult, ExceptionLogger);
        }

        /// <summary>
        /// Asks how a non-latest or non-official version should be opened as a new version; the
        /// result is written through the ref parameters because the caller stores both on the
        /// request.
        /// </summary>
        private void ShowOpenAsNewVersionConfigurationDialog(Common.Contracts.Models.DocumentInfo info, ref OpenAsNewVersionInfo openAsNewVersionInfo, ref bool isCanceled)
        {
            var viewModel = container.Resolve<OpenAsNewVersionConfigurationDialogViewModel>();
            // The subversion flag is true only when the cabinet settings result exists and its
            // scheme is Subversion; a missing result makes the null-conditional comparison false.
            viewModel.Initialize(info.IsOfficialVersion, info.VersionLabel, zentaNorAdapter.GetCabinetSettings(info.CabinetId).ToResult()?.VersionScheme == VersionScheme.Subversion, info.LatestVersionLabel);

            var result = dialogFactory.ShowDialog<OpenAsNewVersionConfigurationDialog>(viewModel);
            // The dialog result is nullable; only an explicit true counts as OK, so a closed or
            // dismissed dialog cancels.
            if (result.HasValue && result.Value)
            {
                // Description and name are trimmed, and null stays null, so an empty field does
                // not become a padded label.
                openAsNewVersionInfo = new OpenAsNewVersionInfo(viewModel.OpenNewVersionConfigurationViewModel.VersionDescription?.Trim(),
                    viewModel.OpenNewVersionConfigurationViewModel.VersionName?.Trim(), viewModel.OpenNewVersionConfigurationViewModel.OpenAsOfficialVersion, viewModel.OpenNewVersionConfigurationViewModel.OpenAsSubVersion, true);
            }
            else
            {
                // openAsNewVersionInfo is left untouched here, so on cancel the caller still sees
                // the value it passed in (null from ProcessObtainResult).
                isCanceled = true;
            }
        }

        /// <summary>
        /// Lets the user choose between read-only and a copy when the document is on hold or the
        /// version is locked; on OK the choice is written back through mode and
        /// openAsNewVersionInfo, on cancel only isCanceled changes.
        /// </summary>
        private void ShowDocumentStatusAlert(OperationStatus status, Common.Contracts.Models.DocumentInfo info, ref OpenAsNewVersionInfo openAsNewVersionInfo, ref ObtainDocumentMode mode, ref Boolean isCanceled)
        {
            var viewModel = container.Resolve<CheckoutConflictActionViewModel>();
            // Read-only is preselected and copy is not, so accepting without changing anything
            // gives ReadOnly mode.
            viewModel.IsOpenReadOnly = true;
            viewModel.IsOpenAsCopy = false;
            viewModel.IsTopMost = true;

            // Uses the same subversion rule as the new-version dialog: true only for a Subversion
            // cabinet scheme.
            viewModel.Initialize(info.IsLockedVersion, status, zentaNorAdapter.GetCabinetSettings(info.CabinetId).ToResult()?.VersionScheme == VersionScheme.Subversion, info.LatestVersionLabel);

            switch (status)
            {
                // Each supported status sets its own message, default version description for the
                // copy, and read-only caption.
                case OperationStatus.DocumentOnHold:
                    {
                        viewModel.Message = String.Format(Presentation.Properties.Resources.DocumentOnHoldMessage, info.Name);
                        viewModel.OpenNewVersionConfigurationViewModel.VersionDescription = Presentation.Properties.Resources.DefaultHoldVersionDescription;
                        viewModel.OpenReadOnlyTitle = Presentation.Properties.Resources.OpenDocumentReadonly;
                    }
                    break;
                case OperationStatus.DocumentVersionCheckedIn:
                    {
                        viewModel.Message = String.Format(Presentation.Properties.Resources.LockedVersionMessage, info.VersionLabel, info.Name, info.Description);
                        viewModel.OpenNewVersionConfigurationViewModel.VersionDescription = Presentation.Properties.Resources.DefaultLockedVersionDescription;
                        viewModel.OpenReadOnlyTitle = Presentation.Properties.Resources.OpenVersionReadonly;
                    }
                    break;
                // Only the two statuses above are valid; ProcessObtainResult calls this method for
                // just those two.
                default:
                    throw new NotSupportedException();
            }

            var result = dialogFactory.ShowDialog<CheckoutConflictActionWindow>(viewModel);
            if (result.HasValue && result.Value)
            {
                // Opening as a copy is sent back as CreateCopy, with the version details entered
                // in the dialog.
                if (viewModel.IsOpenAsCopy)
                {
                    mode = ObtainDocumentMode.CreateCopy;
                    openAsNewVersionInfo = new OpenAsNewVersionInfo(viewModel.OpenNewVersionConfigurationViewModel.VersionDescription?.Trim(),
                        viewModel.OpenNewVersionConfigurationViewModel.VersionName?.Trim(), viewModel.OpenNewVersionConfigurationViewModel.OpenAsOfficialVersion, viewModel.OpenNewVersionConfigurationViewModel.OpenAsSubVersion, true);
                }
                else
                {
                    mode = ObtainDocumentMode.ReadOnly;
                }
            }
            else
            {
                isCanceled = true;
            }
        }

        private String GetDocumentName(ObtainDocumentWorkerResult<ObtainDocumentResult> result)
        {
            // The name used in messages comes from the attachment info for store-attachment modes,
            // otherwise from the returned document, or from the request when the server gave no
            // result.
            String documentName = ObtainDocumentModeHelper.IsObtainNdAttachmentMode(result.Request.Mode) ? result.Request.AttachmentInfo.FileName
                : result.DocumentResult.HasResult ? result.DocumentResult.Result.Document.FileName
                : result.Request.DocumentName;

            if (result.Request.Mode == ObtainDocumentMode.ObtainAsPdf)
            {
                // PDF obtains report the converted file, so for example "report.docx" becomes
                // "report.pdf".
                documentName = Path.ChangeExtension(documentName, "pdf");
            }
            return documentName;
        }

        /// <summary>
        /// Turns the server's warning on a successful result into three flags: cancel, open
        /// read-only, and the extensibility result for API callers. It expects
        /// DocumentResult.Result to be present.
        /// </summary>
        private WarningProcessingResult ProcessWarnings(ObtainDocumentWorkerResult<ObtainDocumentResult> result)
        {
            // Fields not set by a case stay at their defaults, so ProcessObtainResult reads
            // IsCanceled through GetValueOrDefault.
            WarningProcessingResult warningResult = default(WarningProcessingResult);
            switch (result.DocumentResult.Result.Warning)
            {
                // The item is already open locally. Print requests print the local file,
                // interactive requests bring the open copy forward, and API requests are only
                // marked AlreadyLoaded; in every case the normal open is canceled.
                case ObtainDocumentWarning.AlreadyOpened:
                    if (result.Request.IsPrintRequest)
                    {
                        PrintFile(result.DocumentResult.Result.LocalFileName, result.Request.PrintCopiesCount);
                    }
                    else if (result.Request.IsApiRequest == false)
                    {
                        if (result.Request.AttachmentInfo != null)
                        {
                            // Attachments and documents are brought forward by different base
                            // handlers; a document is found by id, version, name and extension.
                            HandleOpenedAttachment(result);
                        }
                        else
                        {
                            HandleOpenedDocument(result, result.DocumentResult.Result.Document.Id, result.DocumentResult.Result.Document.Version,
                                result.DocumentResult.Result.Document.Name, result.DocumentResult.Result.Document.Extension);
                        }
                    }
                    else
                    {
                        // Handling for API requests moves to the cancel branch of
                        // ProcessObtainResult, where ShowAlreadyOpenedWarningForApiRequests
                        // decides whether the open item is brought forward.
                        warningResult.ExtensibilityResult = ExtensibilityResult.AlreadyLoaded;
                    }

                    warningResult.IsCanceled = true;
                    break;
                case ObtainDocumentWarning.DocumentIsReadOnly:
                case ObtainDocumentWarning.DocumentLocked:
                    warningResult.ShouldOpenReadOnly = true;
                    break;
                // This warning cancels with no extensibility result, so an API caller is told
                // FailedToOpen.
                case ObtainDocumentWarning.VersionObtainedIsNotTheMostActual:
                    warningResult.IsCanceled = true;
                    break;
                // The file still opens, but only read-only, and a version-specific warning goes to
                // the notification area.
                case ObtainDocumentWarning.NotLastOrOfficialVersion:
                    {
                        warningResult.ShouldOpenReadOnly = true;
                        EventStream.Push(new DocumentStatusMessage
                        {
                            Model = new NotifyStatusModel()
                            {
                                IsVersionSpecific = true, 
                                Id = result.DocumentResult.Result.Document.Id, 
                                Name = Path.GetFileNameWithoutExtension(result.DocumentResult.Result.Document.FileName),
                                Extension = FileNameNormalization.GetFileExtensionWithoutDot(result.DocumentResult.Result.Document.FileName),
                                Version = result.Request.Version,
                                VersionLabel = result.DocumentResult.Result.VersionLabel,
                                Status = NotificationStatus.Warning,
                                Message = Resources.NotLastOrOfficialVersionObtainMessage,
                            }
                        });
                        break;
                    }
                // Attachment to a version copy opened for edit failed; an error is shown and API
                // callers receive AttachmentAlreadyLoaded.
                case ObtainDocumentWarning.CreateAttachmentToVersionOfFileCopyForEdit:
                {
                    ShowVersionCreationError(Resources.FailedToObtainAttachmentAsNewVersionMessage, GetDocumentName(result));
                    warningResult.ExtensibilityResult = ExtensibilityResult.AttachmentAlreadyLoaded;
                    warningResult.IsCanceled = true;
                    break;
                }
                default:
                    // Without a warning, the file is read-only when either read-only mode was
                    // asked for or the user lacks edit permission; for example a Checkout request
                    // without permission still opens read-only.
                    warningResult.ShouldOpenReadOnly = result.Request.Mode == ObtainDocumentMode.ReadOnly
                                                                || result.Request.Mode == ObtainDocumentMode.OpenReadOnly
                                                                || !result.DocumentResult.Result.Document.HasEditPermision;
                    break;
            }

            return warningResult;
        }

        private void ShowVersionCreationError(String messageFormat, String documentName)
        {
            // messageFormat takes the document name as its only placeholder.
            var message = String.Format(messageFormat, documentName);
            MessageProvider.ShowError(message, isTopMost: true);
        }

        /// <summary>
        /// Works out the next step for one obtain result, as described at the top of the file; the
        /// request object is changed in place and may be passed back to the echoing facade.
        /// </summary>
        public override void ProcessObtainResult(ObtainDocumentWorkerResult<ObtainDocumentResult> result)
        {
            var request = result.Request;
            // Stays null unless a branch sets it; the cancel branch then reports FailedToOpen with
            // no file path.
            ExtensibilityResult? extensibilityResult = null;
            var isCanceled = false;
            // Null means no branch decided how to open the file, and the request is sent back
            // through the echoing facade instead of being opened locally.
            bool? shouldOpenReadOnly = null;

            // A failed new-version obtain is handled first, whatever its status, except
            // NotLastOrOfficialVersion, which the status switch below turns into the new-version
            // dialog.
            if (result.Request.Mode.IsCreateNewVersionObtainMode()
                && result.DocumentResult.Status != OperationStatus.NotLastOrOfficialVersion
                && result.DocumentResult.IsSuccessful == false)
            {
                if (result.DocumentResult.Status == OperationStatus.DocumentVersionNotFound
                    || result.DocumentResult.Status == OperationStatus.DocumentDeleted)
                {
                    // Only a missing version carries the version number; a deleted document is
                    // reported for all versions by passing null.
                    Int32? version = result.DocumentResult.Status == OperationStatus.DocumentVersionNotFound ? result.Request.Version : (Int32?) null;
                    EventStream.Push(new DocumentOrVersionDeletedOnServerMessage(result.Request.Id, version, showErrorMessage: true));
                }
                else
                {
                    // Falls back to the request's document name when the server returned no
                    // document.
                    ShowVersionCreationError(Resources.FailedToCreateNewVersionOfDocumentMessageFormat,
                        result.DocumentResult.HasResult ? result.DocumentResult.Result.Document.FileName : result.Request.DocumentName);
                }

                isCanceled = true;
            }
            else if (result.Request.Mode.IsObtainNdAttachmentMode())
            {
                // Warnings can only be read from a returned result; without one, the checks below
                // still run.
                if (result.DocumentResult.HasResult)
                {
                    var warningResult = ProcessWarnings(result);
                    isCanceled = warningResult.IsCanceled.GetValueOrDefault();
                    shouldOpenReadOnly = warningResult.ShouldOpenReadOnly;
                    extensibilityResult = warningResult.ExtensibilityResult;
                }

                // The attachment check runs only if no warning has already canceled, so the user
                // does not get two messages.
                if (isCanceled == false && CheckObtainAttachmentResult(result) == false)
                {
                    var message = String.Format(Resources.FailedToObtainAttachmentMessage, GetDocumentName(result));
                    MessageProvider.ShowError(message, isTopMost: true);

                    extensibilityResult = ExtensibilityResult.AttachmentAlreadyLoaded;
                    isCanceled = true;
                }
            }
            else if (result.Request.Mode.IsAttachmentMode())
            {
                var documentName = GetDocumentName(result);
                // Checked before the general attachment check so this case gets the new-version
                // error text instead of the generic one.
                if (result.DocumentResult.HasResult && result.DocumentResult.Result.Warning == ObtainDocumentWarning.CreateAttachmentToVersionOfFileCopyForEdit)
                {
                    ShowVersionCreationError(Resources.FailedToObtainAttachmentAsNewVersionMessage, documentName);
                    extensibilityResult = ExtensibilityResult.AttachmentAlreadyLoaded;
                    isCanceled = true;
                }
                else if (CheckObtainAttachmentResult(result) == false)
                {
                    var message = String.Format(Resources.FailedToObtainAttachmentMessage, documentName);
                    MessageProvider.ShowError(message, isTopMost: true);
                    
                    extensibilityResult = ExtensibilityResult.AttachmentAlreadyLoaded;
                    isCanceled = true;
                }

                // Plain attachments are always opened editable, so a successful one goes straight
                // to DoOpen.
                shouldOpenReadOnly = false;
            }
            else
            {
                OpenAsNewVersionInfo openAsNewVersionInfo = null;
                // Only Success sets shouldOpenReadOnly; every other status either cancels or
                // rewrites the request, which is then sent back through the echoing facade.
                switch (result.DocumentResult.Status)
                {
                    case OperationStatus.Success:
                        WarningProcessingResult warningResult = ProcessWarnings(result);
                        isCanceled = warningResult.IsCanceled.GetValueOrDefault();
                        shouldOpenReadOnly = warningResult.ShouldOpenReadOnly;
                        extensibilityResult = warningResult.ExtensibilityResult;
                        break;
                    case OperationStatus.DocumentPreviousVersionCheckedIn:
                    case OperationStatus.DocumentFutureVersionCheckedIn:
                        {
                            var viewModel = container.Resolve<CheckoutAlertViewModel>();
                            viewModel.Init(result.DocumentResult.Result.Document, result.DocumentResult.Result.CheckedoutUserInfo);
                            viewModel.IsTopMost = true;
                            var dialogResult = dialogFactory.ShowDialog<CheckoutAlertWindow>(viewModel);
                            // A dialog closed with OK but no checkout action chosen also cancels.
                            if (dialogResult.HasValue && dialogResult.Value && viewModel.CheckoutAction != null)
                            {
                                // The chosen checkout action becomes the new mode, and the request
                                // is obtained again with it.
                                request.Mode = viewModel.CheckoutAction.Value;
                            }
                            else
                            {
                                isCanceled = true;
                            }

                            break;
                        }
                    case OperationStatus.DocumentCheckedOut:
                    case OperationStatus.DocumentAlreadyCheckedOut:
                        // A read-only request that still hits a checkout conflict cannot fall back
                        // further, so it is canceled; any other mode is retried as read-only after
                        // an information message.
                        if (request.Mode == ObtainDocumentMode.ReadOnly)
                        {
                            MessageProvider.ShowError(String.Format(Presentation.Properties.Resources.DocumentOpenConflict, result.DocumentResult.StatusMessage), isTopMost: true);
                            isCanceled = true;
                        }
                        else
                        {
                            MessageProvider.ShowInformation(String.Format(Presentation.Properties.Resources.DocumentCheckoutConflict, result.DocumentResult.StatusMessage));
                            request.Mode = ObtainDocumentMode.ReadOnly;
                        }

                        break;
                    case OperationStatus.DocumentOnHold:
                    case OperationStatus.DocumentVersionCheckedIn:
                        // The mode is copied into a local because a property cannot be passed by
                        // ref, then written back after the dialog.
                        var mode = request.Mode;
                        ShowDocumentStatusAlert(result.DocumentResult.Status, result.DocumentResult.Result.Document, ref openAsNewVersionInfo, ref mode, ref isCanceled);

                        request.Mode = mode;
                        // Set even when the dialog was canceled or read-only was chosen; in those
                        // cases openAsNewVersionInfo stays null.
                        request.OpenAsNewVersionInfo = openAsNewVersionInfo;
                        break;
                    case OperationStatus.DocumentNotFoundOrUserNotAuthorized:
                    // These two statuses cancel with no message of their own.
                    case OperationStatus.DocumentPartiallyUploaded:
                        isCanceled = true;
                        break;
                    case OperationStatus.NonNdMailAttachmentMode:
                        // Mail items with this status are always reopened read-only.
                        TracingHelper.WriteIfEnabled("'{0}' is email. Open as read-only.", result.DocumentResult.Result.Document.FileName);
                        request.Mode = ObtainDocumentMode.ReadOnly;
                        break;
                    case OperationStatus.DocumentArchived:
                        MessageProvider.ShowInformation(Properties.Resources.DocumentArchived);

                        request.Mode = ObtainDocumentMode.ReadOnly;
                        break;
                    case OperationStatus.DocumentNotFound:
                        MessageProvider.ShowError(Properties.Resources.DocumentNotFound, isTopMost: true);
                        isCanceled = true;
                        break;
                    case OperationStatus.DocumentVersionNotFound:
                    case OperationStatus.DocumentDeleted:
                        EventStream.Push(new DocumentOrVersionDeletedOnServerMessage(result.Request.Id, result.DocumentResult.Status == OperationStatus.DocumentVersionNotFound ? result.Request.Version : (Int32?)null,
                            showErrorMessage: true));
                        isCanceled = true;
                        break;
                    case OperationStatus.NotLastOrOfficialVersion:
                        ShowOpenAsNewVersionConfigurationDialog(result.DocumentResult.Result.Document, ref openAsNewVersionInfo, ref isCanceled);
                        request.OpenAsNewVersionInfo = openAsNewVersionInfo;
                        // Set even when the dialog was canceled; the request is then not used,
                        // because isCanceled is true.
                        request.Mode = ObtainDocumentMode.OpenAsNewVersion;
                        break;
                    default:
                        // Any other status is retried as a checkout, with the version description
                        // cleared.
                        request.Mode = ObtainDocumentMode.Checkout;
                        request.OpenAsNewVersionInfo.VersionDescription = null;
                        break;
                }
            }

            if (!isCanceled)
            {
                if (shouldOpenReadOnly == null)
                {
                    // The return skips the finished callbacks below, so on this path they run only
                    // when the resent request completes here again.
                    echoingFacade.OpenDocument(request);
                    return;
                }
                else if (result.DocumentResult.IsSuccessful)
                {
                    // Both attachment modes open the attachment's file path; documents open the
                    // local cached file.
                    string filePath = ObtainDocumentModeHelper.IsAttachmentMode(result.Request.Mode) || ObtainDocumentModeHelper.IsObtainNdAttachmentMode(result.Request.Mode) ? 
                        result.DocumentResult.Result.AttachmentFilePath
                        : result.DocumentResult.Result.LocalFileName;

                    DoOpen(result, shouldOpenReadOnly, filePath);

                    // The Office application is released after the open hands the file over, not
                    // closed.
                    MsOfficeApplicationManager.ReleaseMsApplication(result.Request.MsOfficeApplicationInfo);
                }
            }
            else
            {
                // On cancel, the Office application prepared for this request is both closed and
                // released.
                MsOfficeApplicationManager.CloseMsOfficeApplication(result.Request.MsOfficeApplicationInfo);
                MsOfficeApplicationManager.ReleaseMsApplication(result.Request.MsOfficeApplicationInfo);
                if (extensibilityResult != null)
                {
                    string localFileName = null;
                    // Without a server result the callback gets a null path. Here only plain
                    // attachment mode takes AttachmentFilePath.
                    if (result.DocumentResult.Result != null)
                        localFileName = !ObtainDocumentModeHelper.IsAttachmentMode(result.Request.Mode)
                            ? result.DocumentResult.Result.LocalFileName
                            : result.DocumentResult.Result.AttachmentFilePath;

                    if (extensibilityResult.Value == ExtensibilityResult.AlreadyLoaded)
                    {
                        // For API callers, the already-open item is brought forward only when the
                        // request asks for that warning; the callback is raised either way.
                        if (result.Request.ShowAlreadyOpenedWarningForApiRequests)
                        {
                            if (result.Request.AttachmentInfo != null)
                            {
                                HandleOpenedAttachment(result);
                            }
                            else
                            {
                                HandleOpenedDocument(result, result.DocumentResult.Result.Document.Id, result.DocumentResult.Result.Document.Version,
                                    result.DocumentResult.Result.Document.Name, result.DocumentResult.Result.Document.Extension);
                            }
                        }

                        // Already-loaded items are reported as not read-only, whatever was decided
                        // before.
                        RaiseApiCallback(result, localFileName, ExtensibilityResult.AlreadyLoaded, false);
                    }
                    else
                    {
                        RaiseApiCallback(result, localFileName, extensibilityResult.Value, shouldOpenReadOnly);
                    }
                }
                else
                {
                    // Canceling without an extensibility result (print, user cancel, server
                    // errors) reports FailedToOpen.
                    RaiseApiCallback(result, null, ExtensibilityResult.FailedToOpen, false);
                }
            }

            RaiseObtainFinishedCallback(result);
        }

        /// <summary>
        /// Tells API callers the outcome in two ways: it fills any result holders on the request,
        /// then raises the process events asynchronously when RaiseEvent is set.
        /// </summary>
        protected override void RaiseApiCallback(ObtainDocumentWorkerResult<ObtainDocumentResult> result, String filePath, ExtensibilityResult extensibilityResult, Boolean? shouldOpenReadOnly)
        {
            // Attachment info and document info rule each other out: a request with attachment
            // info reports only the attachment, and any other request reports only the document.
            var attachmentInfo = result.Request.AttachmentInfo == null ? null : result.Request.AttachmentInfo.ToExtensibilityDocumentAttachmentInfo();
            // The document info is built through NullCheck on the server result, so a request
            // without a result can still report.
            var documentInfo = result.Request.AttachmentInfo != null ? null : result.DocumentResult.Result.NullCheck(x => x.Document.ToExtensibilityDocumentInfo());

            // Only store-attachment modes are reported as Attachment; plain attachment mode
            // reports Document.
            var documentType = ObtainDocumentModeHelper.IsObtainNdAttachmentMode(result.Request.Mode) ? DocumentType.Attachment : DocumentType.Document;

            // A null shouldOpenReadOnly is reported as false.
            result.Request.ApiCallBacksData?.OpenDocumentResult?.InitializeResult(extensibilityResult, filePath, documentInfo, shouldOpenReadOnly.GetValueOrDefault());
            result.Request.ApiCallBacksData?.OpenDocumentOrAttachmentResult?.InitializeResult(extensibilityResult, filePath, documentType, documentInfo, attachmentInfo, shouldOpenReadOnly.GetValueOrDefault());

            if (result.Request.ApiCallBacksData?.RaiseEvent ?? false)
            {
                // Each handler is copied into a local before the async call, so the lambdas use
                // the handler present now; the first lambda is the condition for raising.
                var processDocumentHandler = result.Request.ApiCallBacksData.ProcessDocumentHandler;
                asyncEventHelper.RaiseAsyncEvent(() => processDocumentHandler != null, () => processDocumentHandler(this, new ProcessDocumentEventArg(extensibilityResult, filePath, documentInfo,
                            shouldOpenReadOnly.GetValueOrDefault())));

                // The second event carries the document type and attachment info as well, for
                // callers that handle both kinds.
                var procesDocumentOrAttachmenHandler = result.Request.ApiCallBacksData.ProcessDocumentOrAttachmentHandler;
                asyncEventHelper.RaiseAsyncEvent(() => procesDocumentOrAttachmenHandler != null,
                    () => procesDocumentOrAttachmenHandler(this, new ProcessDocumentOrAttachmentEventArg(extensibilityResult, filePath, documentType, documentInfo, attachmentInfo,
                            shouldOpenReadOnly.GetValueOrDefault())));
            }
        }

        protected override void RaiseObtainFinishedCallback(ObtainDocumentWorkerResult<ObtainDocumentResult> result)
        {
            // Runs each finished callback in list order; a missing request or callback list is
            // skipped.
            result.Request?.ObtainDocumentFinishedCallBacks?.ForEach(i => i());
        }
    }
}
