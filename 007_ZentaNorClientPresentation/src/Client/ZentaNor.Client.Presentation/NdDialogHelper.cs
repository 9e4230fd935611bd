/*
 * Drives the document-management dialogs for a host application that has several open documents:
 * it opens documents from a server store, saves documents back to it, and opens the login prompt.
 * Open shows a picker and starts one background CheckoutAndOpen per selected item. CheckoutAndOpen
 * asks the adapter for each document and keeps retrying in a new mode while conflict dialogs or
 * messages adjust the request. Save either shows a save dialog or saves content directly, wires
 * the returned after-save command tree through the container, and runs it. Open and Save check the
 * offline manager both before and after their dialog.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Reactive;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Common.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Common.Models.Messages;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Presentation
{
    /// <summary>
    /// Holds no state of its own beyond the injected services, so one instance can serve Open, Save
    /// and Login calls repeatedly.
    /// </summary>
    public class NdDialogHelper
    {
        readonly IEchoingServiceAdapter adapter;

        readonly IMultiDocumentApplication application;

        readonly CommandExecutorHelper commandExecutorHelper;

        readonly IDialogFactory dialogFactory;

        readonly IExceptionLogger exceptionLogger;

        readonly IEventStream globalEvents;

        readonly ILoginProvider loginProvider;

        readonly IMessageProvider messageProvider;

        readonly IOfflineModeManager offlineModeManager;

        /// <summary>
        /// Only stores the collaborators; no service is called until Open, Save or Login runs.
        /// </summary>
        public NdDialogHelper(
            IOfflineModeManager offlineModeManager,
            IMessageProvider messageProvider,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger,
            IEchoingServiceAdapter adapter,
            IMultiDocumentApplication application,
            IEventStream globalEvents,
            CommandExecutorHelper commandExecutorHelper,
            ILoginProvider loginProvider)
        {
            this.offlineModeManager = offlineModeManager;
            this.messageProvider = messageProvider;
            this.dialogFactory = dialogFactory;
            this.exceptionLogger = exceptionLogger;
            this.adapter = adapter;
            this.application = application;
            this.globalEvents = globalEvents;
            this.commandExecutorHelper = commandExecutorHelper;
            this.loginProvider = loginProvider;
        }

        /// <summary>
        /// The path is a format string whose {0} placeholder receives the host name from the
        /// adapter, and the formatted text is handed to Process.Start. Any failure, including a bad
        /// format string, goes to the exception logger instead of reaching the caller.
        /// </summary>
        void GotoNDLocation(string path)
        {
            try
            {
                var clusterName = this.adapter.GetHostName();
                Process.Start(string.Format(path, clusterName));
            }
            catch (Exception ex)
            {
                exceptionLogger.Handle(ex);
            }
        }

        /// <summary>
        /// Runs on a background task started by Open. It loops on ObtainDocument and only leaves
        /// the loop once the request is cancelled or forceReadOnly has been set by an Ok result.
        /// Every other branch either cancels or changes mode or description and asks again.
        /// </summary>
        void CheckoutAndOpen(StorageItemVersionInfo info)
        {
            var isCanceled = false;
            bool? forceReadOnly = null;
            var mode = ObtainDocumentMode.Checkout;
            string description = null;
            OperationResult<ObtainDocumentResult> result;
            // Example trace: a Checkout request returns DocumentCheckedoutByCurrentUser. The user
            // is informed and mode becomes OpenReadOnly. The next pass returns Ok with no warning,
            // so forceReadOnly becomes true and the loop ends.
            while (true)
            {
                result = this.adapter.ObtainDocument(info, mode, description);
                switch (result.Status)
                {
                    case OperationStatus.Ok:
                        switch (result.Result.Warning)
                        {
                            // The document is already open locally, so the existing window is
                            // brought forward if the application still has it, and nothing new is
                            // opened.
                            case ObtainDocumentWarning.AlreadyOpen:
                                this.messageProvider.ShowInformation(
                                    string.Format(Resources.AlreadyOpenedMessage, result.Result.Document.FileName),
                                    false);
                                var oldDocument = this.application.GetDocument(result.Result.LocalFileName);
                                oldDocument?.Activate();
                                isCanceled = true;
                                break;
                            case ObtainDocumentWarning.OpenedReadOnly:
                                forceReadOnly = true;
                                break;
                            default:
                                // With no warning, the document is read-only exactly when it was
                                // requested read-only.
                                forceReadOnly = mode == ObtainDocumentMode.OpenReadOnly;
                                break;
                        }
                        break;
                    case OperationStatus.VersionIsOfficial:
                    case OperationStatus.DocumentCheckedoutByOtherUser:
                        // The alert dialog decides the next mode. Closing it, or confirming
                        // without choosing an action, cancels the request.
                        var checkoutViewModel = InjectionContainer.Current.Resolve<CheckoutAlertViewModel>();
                        checkoutViewModel.Init(result.Result.Document, result.Result.CheckedoutUserInfo);

                        var checkoutDialogResult = dialogFactory.ShowDialog<CheckoutAlertWindow>(checkoutViewModel);
                        if (checkoutDialogResult != null && checkoutDialogResult.Value && checkoutViewModel.CheckoutAction != null)
                        {
                            mode = checkoutViewModel.CheckoutAction.Value;
                        }
                        else
                        {
                            isCanceled = true;
                        }
                        break;
                    case OperationStatus.DocumentCheckedoutByCurrentUser:
                        // When a read-only request already conflicts there is no weaker mode left
                        // to try, so this case is an error. A checkout conflict falls back to
                        // read-only instead.
                        if (ObtainDocumentMode.OpenReadOnly == mode)
                        {
                            this.messageProvider.ShowError(
                                string.Format(Resources.DocumentOpenConflict, result.StatusMessage),
                                false);
                            isCanceled = true;
                        }
                        else
                        {
                            this.messageProvider.ShowInformation(
                                string.Format(Resources.DocumentCheckoutConflict, result.StatusMessage),
                                false);
                            mode = ObtainDocumentMode.OpenReadOnly;
                        }
                        break;
                    case OperationStatus.VersionIsLocked:
                    case OperationStatus.DocumentIsOnHold:
                        // The ref arguments let the alert change the mode and description for the
                        // next request, or cancel it.
                        this.ShowDocumentStatusAlert(result.Status, result.Result.Document, ref mode, ref description, ref isCanceled);
                        break;
                    case OperationStatus.ExternalOpen:
                    // ExternalOpen and VersionisLocked end the request without any message;
                    // VersionisLocked is a different member from VersionIsLocked above.
                    case OperationStatus.VersionisLocked:
                        isCanceled = true;
                        break;
                    case OperationStatus.EmailOpen:
                        this.messageProvider.ShowInformation(
                            Resources.DocumentEmail,
                            false);
                        mode = ObtainDocumentMode.OpenReadOnly;
                        break;
                    // Any unlisted status cancels; mode and description are reset as well.
                    default:
                        mode = ObtainDocumentMode.Checkout;
                        description = null;
                        isCanceled = true;
                        break;
                }

                if (isCanceled || forceReadOnly != null)
                {
                    break;
                }
            }

            // Reaching here without cancelling means an Ok result set forceReadOnly, so reading
            // forceReadOnly.Value cannot hit a null.
            if (!isCanceled && result.IsSuccessful)
            {
                IDocument document;
                try
                {
                    document = this.application.Open(result.Result.LocalFileName, forceReadOnly.Value);
                }
                catch (DocumentException ex)
                {
                    // A DocumentException from the host is shown to the user and ends the attempt
                    // without publishing an opened message.
                    this.messageProvider.ShowError(ex.Message, false);
                    return;
                }

                if (document != null)
                {
                    // Other listeners learn of the open through the global event stream, together
                    // with the server-side document info needed later by Save.
                    this.globalEvents.Push(new DocumentOpenedMessage
                    {
                        Document = document,
                        DocumentEchoInfo = new DocumentEchoInfo(result.Result.Document),
                    });
                }
            }
        }

        /// <summary>
        /// Fills a conflict dialog for a locked version or a document on hold, and returns the
        /// user's choice through the ref parameters. The dialog preselects read-only. Opening as a
        /// copy maps to OpenAsNewVersion with the entered description. Any status other than these
        /// two throws NotSupportedException.
        /// </summary>
        void ShowDocumentStatusAlert(OperationStatus status, DocumentInfo info,
            ref ObtainDocumentMode mode,
            ref string description,
            ref bool isCanceled)
        {
            var viewModel = InjectionContainer.Current.Resolve<CheckoutConflictActionViewModel>();
            viewModel.IsOpenReadOnly = true;
            viewModel.IsOpenAsCopy = false;
            switch (status)
            {
                case OperationStatus.VersionIsLocked:
                    viewModel.Message = string.Format(
                        Resources.LockedVersionMessage,
                        info.Name,
                        info.Version,
                        info.Description);
                    viewModel.VersionDescription = Resources.DefaultLockedVersionDescription;
                    viewModel.OpenReadOnlyTitle = Resources.OpenVersionReadonly;
                    break;
                case OperationStatus.DocumentIsOnHold:
                    viewModel.Message = string.Format(Resources.DocumentOnHoldMessage, info.Name);
                    viewModel.VersionDescription = Resources.DefaultHoldVersionDescription;
                    viewModel.OpenReadOnlyTitle = Resources.OpenDocumentReadonly;
                    break;
                default:
                    throw new NotSupportedException();
            }

            var dialogResult = this.dialogFactory.ShowDialog<CheckoutConflictActionWindow>(viewModel);
            if (dialogResult != null && dialogResult.Value)
            {
                if (viewModel.IsOpenAsCopy)
                {
                    mode = ObtainDocumentMode.OpenAsNewVersion;
                    description = viewModel.VersionDescription;
                }
                else
                {
                    mode = ObtainDocumentMode.OpenReadOnly;
                }
            }
            else
            {
                isCanceled = true;
            }
        }

        /// <summary>
        /// Walks the after-save command tree depth-first and lets the container inject dependencies
        /// into each existing instance, through its success branch and then its fail branch,
        /// stopping at null branches. The runtime type is passed so members declared on derived
        /// command classes are filled too.
        /// </summary>
        private void BuildUpCommands(BaseAfterSaveCommand baseAfterSaveCommand)
        {
            if (baseAfterSaveCommand != null)
            {
                InjectionContainer.Current.BuildUp(baseAfterSaveCommand.GetType(), baseAfterSaveCommand);
                this.BuildUpCommands(baseAfterSaveCommand.OnSuccess);
                this.BuildUpCommands(baseAfterSaveCommand.OnFail);
            }
        }

        /// <summary>
        /// Returns true when the dialog was confirmed, including Ok, AdvancedSearch and Home. It
        /// returns false when integration is disabled, when the dialog result is null, or when the
        /// user chose Cancel.
        /// </summary>
        public bool Open()
        {
            if (this.offlineModeManager.IsIntegrationDisabled(true))
            {
                return false;
            }

            var viewModel = InjectionContainer.Current.Resolve<OpenDialogViewModel>();
            viewModel.Initialize(this.application.SupportedFileTypesForOpen, string.Empty, string.Empty, true, false);

            var dialogResult = this.dialogFactory.ShowDialog<OpenDialogWindow>(viewModel);
            // The integration check runs again after the modal dialog closes, so a change that
            // happened while it was open stops the action.
            if (this.offlineModeManager.IsIntegrationDisabled(false))
            {
                return false;
            }

            if (dialogResult != null)
            {
                if (dialogResult.Value)
                {
                    switch (viewModel.Model.Result)
                    {
                        case DialogResult.AdvancedSearch:
                            this.GotoNDLocation(Resources.AdvancedSearch);
                            return true;
                        case DialogResult.Ok:
                            // Each selected item gets its own long-running task, and the item is
                            // passed as the task state. Errors inside CheckoutAndOpen go to
                            // exceptionLogger.Process. Open returns true without waiting for any
                            // document to finish opening.
                            viewModel.Model.SelectedItems
                                .ForEach(
                                    info => Task.Factory.StartNew(
                                        o => this.exceptionLogger.Process(
                                            () => this.CheckoutAndOpen((StorageItemVersionInfo) o)),
                                        info,
                                        TaskCreationOptions.LongRunning));
                            return true;
                        case DialogResult.Cancel:
                            return false;
                        case DialogResult.Home:
                            this.GotoNDLocation(Resources.HomeUrl);
                            return true;
                        default:
                            throw new NotSupportedException();
                    }
                }
                // A dialog closed with a false result still counts as handled and returns true;
                // only a null result returns false.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Has three paths. New, save-as or read-only documents go through the save dialog.
        /// Documents with changes are saved directly through the adapter. Documents without changes
        /// return Error.
        /// </summary>
        public SaveDialogResult Save(IDocument document, bool isSaveAs)
        {
            if (this.offlineModeManager.IsIntegrationDisabled(true))
            {
                return SaveDialogResult.Error;
            }

            SaveDialogResult result;
            if (document.IsNew || isSaveAs || document.IsReadOnly)
            {
                var echoInfo = this.adapter.GetDocumentEchoInfo(document.FileName);
                // Example: a document at C:\docs\Report.docx that the server does not track and
                // that is not new gives "Report". If it is tracked, the server file name is used.
                // A new untracked document gets an empty name.
                var fileName = Path.GetFileNameWithoutExtension(echoInfo?.NdDocumentEchoInfo.FileName ?? (document.IsNew ? string.Empty : document.FileName));
                // Saving as a new version is offered only for an existing, writable document that
                // the server already tracks.
                var isNewVersion = !document.IsReadOnly && !document.IsNew && echoInfo != null;
                var saveModel = NdDialogConfigurationHelper.CreateSaveModel(document.FileName, this.application.SupportedFileTypesForSave, this.application.DefaultSaveFormat);
                saveModel.DocumentEchoInfo = echoInfo;
                saveModel.IsOfficialVersion = true;
                saveModel.VersionDescription = string.Empty;
                saveModel.FileName = fileName;
                saveModel.IsNewVersion = isNewVersion;
                saveModel.IsNew = document.IsNew;
                var observer = new SaveModelObserver(saveModel);
                var viewModel = InjectionContainer.Current.Resolve<SaveDialogViewModel>();
                viewModel.Model = observer;
                var dialogResult = this.dialogFactory.ShowDialog<SaveDialogWindow>(viewModel);
                if (this.offlineModeManager.IsIntegrationDisabled(false))
                {
                    return SaveDialogResult.Error;
                }

                if (dialogResult != null && dialogResult.Value)
                {
                    var commands = observer.Result;
                    // The dialog observer produces the command tree. A confirmed dialog with no
                    // commands counts as an error rather than a cancel.
                    if (commands == null)
                    {
                        return SaveDialogResult.Error;
                    }
                    else
                    {
                        this.BuildUpCommands(commands);
                    }

                    // The ?? binds tighter than ?:, so a missing executor or a false Execute()
                    // gives Cancel and only a true result gives Success.
                    result = this.commandExecutorHelper.GetExecutor(commands)?.Execute() ?? false ? SaveDialogResult.Success : SaveDialogResult.Cancel;

                    return result;
                }
                // A null or false dialog result means the user cancelled the save.
                result = SaveDialogResult.Cancel;
            }
            else if (document.HasChanges)
            {
                var fileName = document.FileName;
                var echoInfo = this.adapter.GetDocumentEchoInfo(fileName);
                // A direct save needs server info for the file; without it there is nothing to
                // save to.
                if (echoInfo == null)
                {
                    return SaveDialogResult.Error;
                }

                var saveModel = NdDialogConfigurationHelper.CreateSaveModel(document.FileName, this.application.SupportedFileTypesForSave, this.application.DefaultSaveFormat);
                saveModel.DocumentEchoInfo = echoInfo;
                saveModel.FileName = fileName;
                // Unlike the dialog path, these commands are executed without BuildUpCommands
                // injecting their dependencies first.
                var commands = this.adapter.SaveContent(saveModel).ToResultOrException();
                if (commands == null)
                {
                    return SaveDialogResult.Error;
                }

                result = this.commandExecutorHelper.GetExecutor(commands)?.Execute() ?? false ? SaveDialogResult.Success : SaveDialogResult.Cancel;
            }
            else
            {
                result = SaveDialogResult.Error;
            }
            return result;
        }

        public void Login()
        {
            // Only forwards to the login provider; no offline check is made here.
            this.loginProvider.ShowLogin();
        }
    }
}
