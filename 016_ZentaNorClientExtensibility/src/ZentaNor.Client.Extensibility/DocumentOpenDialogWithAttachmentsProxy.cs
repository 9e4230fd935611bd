/*
 * Runs document open, read-only open, read-only PDF open and select dialogs for COM callers
 * without blocking them. Each public operation journals its arguments, puts a fresh result object
 * in a field, then starts a background task. The task authenticates and checks whether integration
 * is disabled, shows an open dialog built by the open dialog helper, and turns the outcome into an
 * ExtensibilityResult. That result reaches the caller two ways: an event when raiseEvent is true,
 * and the stored result object, which the Check methods return for polling. Any exception inside
 * the task is logged and reported as Failed.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;

namespace ZentaNor.Client.Extensibility
{
    // ReSharper disable once UnusedMember.Global - used in COM
    public class DocumentOpenDialogWithAttachmentsProxy : Common.Contracts.AutorizationContextBase, IDocumentOpenDialogWithAttachmentsProxy
    {

        private readonly IExceptionLogger exceptionLogger;
        private readonly IExtensibilityDialogFactory dialogFactory;
        private readonly AsyncEventHelper asyncEventHelper;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        /// <summary>
        /// Builds the dialog view models, reads and writes the persisted dialog options, and turns
        /// dialog outcomes into results for every operation here.
        /// </summary>
        private readonly OpenDialogHelper openDialogHelper;
        private readonly IPlatformConnectionStateProvider platformConnectionStateProvider;

        public DocumentOpenDialogWithAttachmentsProxy(
            IExceptionLogger exceptionLogger,
            IExtensibilityDialogFactory dialogFactory,
            AsyncEventHelper asyncEventHelper,
            ITaskFactoryHelper taskFactoryHelper,
            IOfflineModeManager offlineModeManager,
            OpenDialogHelper openDialogHelper,
            IPlatformConnectionStateProvider platformConnectionStateProvider) : base(offlineModeManager)
        {
            this.exceptionLogger = exceptionLogger;
            this.dialogFactory = dialogFactory;
            this.asyncEventHelper = asyncEventHelper;
            this.taskFactoryHelper = taskFactoryHelper;
            this.openDialogHelper = openDialogHelper;
            this.platformConnectionStateProvider = platformConnectionStateProvider;
        }


        #region Events

        /// <summary>
        /// Raised by both Open and OpenAsReadonly, and also handed to the open dialog helper as the
        /// per-document callback.
        /// </summary>
        public event ProcessDocumentOrAttachmentEventHandler OpenResultEvent;

        /// <summary>
        /// Raised only through PopulateSelectResult, so only Select fires it.
        /// </summary>
        public event SelectDocumentOrAttachmentResultEventHandler SelectResultEvent;

        /// <summary>
        /// Kept apart from OpenResultEvent so read-only PDF outcomes go to their own listeners and
        /// their own result collection.
        /// </summary>
        public event ProcessDocumentOrAttachmentEventHandler OpenReadOnlyPdfResultEvent;

        #endregion

        #region Field declarations

        /// <summary>
        /// Static and lazy, so one journal decorator is fetched from the factory on first use and
        /// then shared by every instance of this proxy.
        /// </summary>
        private static readonly Lazy<IExtensibilityJournalDecorator> IExtensibilityJournalDecorator = new Lazy<IExtensibilityJournalDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>);
        /// <summary>
        /// Shared by Open and OpenAsReadonly and replaced at the start of each call, so CheckResult
        /// only ever shows the most recent of the two.
        /// </summary>
        private IOpenDocumentOrAttachmentResultsCollection openResults;
        private ISelectDocumentOrAttachmentResult selectResult;
        private IOpenDocumentOrAttachmentResultsCollection openReadOnlyPdfResults;
        #endregion

        #region Public methods

        /// <summary>
        /// Null until OpenReadOnlyPdf has run once. After that it holds the collection of the
        /// latest call, which stays uninitialized until its task reports a result.
        /// </summary>
        public IOpenDocumentOrAttachmentResultsCollection CheckOpenReadOnlyPdfResult()
        {
            return openReadOnlyPdfResults;
        }

        /// <summary>
        /// Returns whatever openResults holds at this moment, which may be a collection whose task
        /// has not finished yet.
        /// </summary>
        public IOpenDocumentOrAttachmentResultsCollection CheckResult()
        {
            return openResults;
        }

        /// <summary>
        /// Null until Select has run once. Otherwise it holds the latest select result, which is
        /// filled in by PopulateSelectResult.
        /// </summary>
        public ISelectDocumentOrAttachmentResult CheckSelectResult()
        {
            return selectResult;
        }

        /// <summary>
        /// Returns as soon as the task is started. The outcome arrives later through
        /// OpenResultEvent and CheckResult.
        /// </summary>
        [JournalMethod]
        public void Open(
            string navigationPath = null,
            [JournalParameter(Name = "file types")] string fileTypes = null,
            bool showBrowseLocal = false,
            [JournalParameter(Name = "multi select")] bool allowMultiSelection = false,
            [JournalParameter(Name = "parent window")] nint? parentWindowHandle = null,
            bool raiseEvent = true,
            bool doNotShowActivity = false)
        {
            // The argument array lists the parameters in declaration order, next to the current
            // method's metadata, so the journal can match values to parameter names.
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation()
            {
                Instance = this, Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[]
                    { navigationPath, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandle, raiseEvent,doNotShowActivity }
            });

            // Replaced before the task starts, so a caller that polls CheckResult right after Open
            // returns sees the new collection and not the previous call's outcome.
            openResults = new OpenDocumentOrAttachmentResultsCollection();
            taskFactoryHelper.StartNew(() =>
            {
                // If authentication or the integration check fails, the callback reports the
                // outcome into openResults and returning skips the dialog.
                if (!TryAuthenticateAndCheckIntegrationState(
                        operationResult => PopulateOpenResult(OpenResultEvent, openResults, operationResult, raiseEvent),
                        () => platformConnectionStateProvider.IsIntegrationDisabled(), parentWindowHandle: parentWindowHandle))
                    return;

                // The using block disposes the view model after the dialog is processed, and also
                // when processing throws into the task's exception handler.
                using (var dialog = openDialogHelper.CreateOpenDialogViewModel(
                           showBrowseLocal: showBrowseLocal,
                           navigationPath: navigationPath,
                           fileTypes: fileTypes,
                           allowMultiSelection: allowMultiSelection,
                           true,
                           null,
                           null,
                           false, false, false, false, false, false, false, false))
                {

                    var result = dialogFactory.ShowDialog<OpenDialogWindow>(parentWindowHandle, dialog, false);
                    // The obtain mode comes from what the user chose in the dialog. OpenAsReadonly
                    // instead fixes it to OpenReadOnly.
                    var obtainMode = openDialogHelper.GetObtainMode(dialog.Model.Result);
                    // The helper gets the event and the collection too, so it can report per item
                    // itself. If it returns Undefined, this method publishes nothing more.
                    var operationResult = openDialogHelper.ProcessOpenDialogResult(result, dialog.Model, obtainMode,
                        ObtainDocumentMode.MultipleChoice, processDocumentOrAttachmentCallBack: OpenResultEvent, openDocumentOrAttachmentResultsCollection: openResults, raiseEvent: raiseEvent);
                    if (operationResult != ExtensibilityResult.Undefined)
                        PopulateOpenResult(OpenResultEvent, openResults, operationResult, raiseEvent);
                }
            }, ex =>
            {
                // Logging and then reporting Failed means a listener or poller still gets a final
                // result when the dialog or its processing throws.
                exceptionLogger.Log(ex);
                PopulateOpenResult(OpenResultEvent, openResults, ExtensibilityResult.Failed,raiseEvent);
            });
        }

        /// <summary>
        /// Same flow as Open, except the dialog gets a title and the obtain mode is always
        /// OpenReadOnly no matter what the user picks.
        /// </summary>
        [JournalMethod]
        public void OpenAsReadonly(string navigationPath = null,
            string dialogTitle = null,
            [JournalParameter(Name = "file types")] string fileTypes = null,
            bool showBrowseLocal = false,
            [JournalParameter(Name = "multi select")] bool allowMultiSelection = false,
            [JournalParameter(Name = "parent window")] nint? parentWindowHandle = null,
            bool raiseEvent = true,
            bool doNotShowActivity = false)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments =
                [
                    navigationPath, dialogTitle, fileTypes, showBrowseLocal, allowMultiSelection,
                    parentWindowHandle, raiseEvent, doNotShowActivity
                ]
            });
            
            // Writes the same field that Open uses, so the two methods replace each other's result
            // collection.
            openResults = new OpenDocumentOrAttachmentResultsCollection();
            taskFactoryHelper.StartNew(() =>
            {
                if (!TryAuthenticateAndCheckIntegrationState(
                        operationResult => PopulateOpenResult(OpenResultEvent, openResults, operationResult, raiseEvent),
                        () => platformConnectionStateProvider.IsIntegrationDisabled(), parentWindowHandle: parentWindowHandle))
                    return;

                using (var dialog = openDialogHelper.CreateOpenDialogViewModel(
                           showBrowseLocal: showBrowseLocal,
                           navigationPath: navigationPath,
                           fileTypes: fileTypes,
                           allowMultiSelection: allowMultiSelection,
                           true,
                           dialogTitle,
                           null,
                           true,
                           false, false, false, false, false, false, false))
                {
                    var result = dialogFactory.ShowDialog<OpenDialogWindow>(parentWindowHandle, dialog, false);

                    // The obtain mode is fixed here, so the mode the user picked in dialog.Model
                    // is not read.
                    var operationResult = openDialogHelper.ProcessOpenDialogResult(result, dialog.Model, ObtainDocumentMode.OpenReadOnly,
                        ObtainDocumentMode.MultipleChoice, processDocumentOrAttachmentCallBack: OpenResultEvent, openDocumentOrAttachmentResultsCollection: openResults, raiseEvent: raiseEvent);
                    if (operationResult != ExtensibilityResult.Undefined)
                        PopulateOpenResult(OpenResultEvent, openResults, operationResult, raiseEvent);
                }
            }, ex =>
            {
                exceptionLogger.Log(ex);
                PopulateOpenResult(OpenResultEvent, openResults, ExtensibilityResult.Failed, raiseEvent);
            });
        }

        /// <summary>
        /// Uses its own event and result collection. It also loads two persisted dialog options
        /// before the dialog opens and saves them after it closes.
        /// </summary>
        [JournalMethod]
        public void OpenReadOnlyPdf(string navigationPath = null, string dialogTitle = null,
            [JournalParameter(Name = "file types")]
            string fileTypes = null,
            bool showBrowseLocal = false,
            [JournalParameter(Name = "multi select")]
            bool allowMultiSelection = false,
            [JournalParameter(Name = "parent window")]
            nint? parentWindowHandle = null,
            bool raiseEvent = true)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation()
            {
                Instance = this, Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[]
                    { navigationPath, dialogTitle, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandle, raiseEvent }
            });

            // Replaced before the task starts, so CheckOpenReadOnlyPdfResult shows this call's
            // collection from the moment the method returns.
            openReadOnlyPdfResults = new OpenDocumentOrAttachmentResultsCollection();
            taskFactoryHelper.StartNew(() =>
            {
                if (!TryAuthenticateAndCheckIntegrationState(
                        operationResult => PopulateOpenResult(OpenReadOnlyPdfResultEvent, openReadOnlyPdfResults, operationResult, raiseEvent),
                        () => platformConnectionStateProvider.IsIntegrationDisabled(), parentWindowHandle: parentWindowHandle))
                    return;

                // Each setting gives a disabled flag and a checked flag. The disabled flag is
                // negated to enable the option, and the checked flag sets its starting state.
                openDialogHelper.RetrieveOpenDialogRegistrySettings(
                    "ConvertToPdf",
                    out var isConvertToPdfMarkedAsDisabled,
                    out var isConvertToPdfMarkedAsChecked);

                openDialogHelper.RetrieveOpenDialogRegistrySettings(
                    "OpenAsNewVersion",
                    out var isOpenAsNewVersionMarkedAsDisabled,
                    out var isOpenAsNewVersionMarkedAsChecked);

                using (var openDialogViewModel = openDialogHelper.CreateOpenDialogViewModel(
                           showBrowseLocal: showBrowseLocal,
                           navigationPath: navigationPath,
                           fileTypes: fileTypes,
                           allowMultiSelection: allowMultiSelection,
                           true,
                           dialogTitle,
                           null,
                           true,
                           true,
                           true,
                           !isConvertToPdfMarkedAsDisabled,
                           !isOpenAsNewVersionMarkedAsDisabled,
                           isConvertToPdfMarkedAsChecked,
                           isOpenAsNewVersionMarkedAsChecked,
                           true))
                {
                    var dialogResult = dialogFactory.ShowDialog<OpenDialogWindow>(parentWindowHandle, openDialogViewModel,
                        false);

                    // Runs before the result is processed, with the checked values read earlier
                    // passed in next to the dialog's final state.
                    openDialogHelper.SaveOpenDialogRegistrySettings(
                        dialogResult,
                        openDialogViewModel,
                        isConvertToPdfMarkedAsChecked,
                        isOpenAsNewVersionMarkedAsChecked);

                    // The user's ConvertToPdf choice picks both modes. Checked gives
                    // OpenReadonlyPdf with PdfFilesOnly, unchecked gives OpenReadonlyNative with
                    // AllFiles. The OpenAsNewVersion choice becomes createVersionForAttachment.
                    var operationResult = openDialogHelper.ProcessOpenDialogResult(
                        dialogResult,
                        openDialogViewModel.Model,
                        openDialogViewModel.ConvertToPdf
                            ? ObtainDocumentMode.OpenReadonlyPdf
                            : ObtainDocumentMode.OpenReadonlyNative,
                        openDialogViewModel.ConvertToPdf
                            ? ObtainDocumentMode.PdfFilesOnly
                            : ObtainDocumentMode.AllFiles,
                        null,
                        processDocumentOrAttachmentCallBack: OpenReadOnlyPdfResultEvent,
                        null,
                        openDocumentOrAttachmentResultsCollection: openReadOnlyPdfResults,
                        addVersionNumberIfMultipleVersionsSelected: true,
                        createVersionForAttachment: openDialogViewModel.OpenAsNewVersion,
                        true,
                        raiseEvent: raiseEvent);
                    
                    // As in Open, an Undefined result means the helper handled reporting and
                    // nothing more is published here.
                    if (operationResult != ExtensibilityResult.Undefined)
                        PopulateOpenResult(OpenReadOnlyPdfResultEvent, openReadOnlyPdfResults, operationResult, raiseEvent);
                }
            }, ex =>
            {
                exceptionLogger.Log(ex);
                PopulateOpenResult(OpenReadOnlyPdfResultEvent, openReadOnlyPdfResults, ExtensibilityResult.Failed, raiseEvent);
            });
        }

        /// <summary>
        /// Browse-local is always off and the navigation path is empty. The dialog only picks
        /// items, and the open dialog helper does not process them as opened files.
        /// </summary>
        [JournalMethod]
        public void Select(string dialogTitle, string selectButtonCaption,
            [JournalParameter(Name = "file types")] string fileTypes, [JournalParameter(Name = "multi select")] bool allowMultiSelection = false,
            [JournalParameter(Name = "parent window")] nint? parentWindowHandle = null, bool raiseEvent = true)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation()
            {
                Instance = this, Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { dialogTitle, selectButtonCaption, fileTypes, allowMultiSelection, parentWindowHandle, raiseEvent }
            });

            // A fresh result object is stored before the task starts, so CheckSelectResult never
            // returns the previous selection while this one is pending.
            selectResult = new SelectDocumentOrAttachmentResult();
            taskFactoryHelper.StartNew(() =>
            {
                if (!TryAuthenticateAndCheckIntegrationState(
                        operationResult => PopulateSelectResult(operationResult, raiseEvent: raiseEvent), () => platformConnectionStateProvider.IsIntegrationDisabled(), parentWindowHandle: parentWindowHandle))
                    return;

                using (var dialog = openDialogHelper.CreateOpenDialogViewModel(
                           showBrowseLocal: false,
                           navigationPath: string.Empty,
                           fileTypes: fileTypes,
                           allowMultiSelection: allowMultiSelection,
                           true,
                           dialogTitle,
                           selectButtonCaption,
                           true,
                           false, false, false, false, false, false, false))
                {
                    var result = dialogFactory.ShowDialog<OpenDialogWindow>(parentWindowHandle, dialog, false);

                    // The helper returns a tuple: Item1 is the outcome, Item2 the selected
                    // documents and Item3 the selected attachments.
                    var assembleResult = openDialogHelper.ProcessSelectDialogResult(
                        dialogResult: result, model: dialog.Model);

                    // There is no Undefined check here, so every select outcome is published. A
                    // null Item2 or Item3 stays null in both the event argument and selectResult
                    // and is not turned into an empty collection.
                    PopulateSelectResult(
                        assembleResult.Item1,
                        assembleResult.Item2 != null ? new DocumentInfoCollection(assembleResult.Item2) : null,
                        assembleResult.Item3 != null ? new DocumentAttachmentInfoCollection(assembleResult.Item3) : null, raiseEvent);
                }
            }, ex =>
            {
                // Only the outcome is reported on failure. The documents and attachments default
                // to null.
                exceptionLogger.Log(ex);
                PopulateSelectResult(ExtensibilityResult.Failed, raiseEvent: raiseEvent);
            });
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The event delegate arrives as a parameter, so it is the subscriber list at the moment
        /// the caller read the event. Handlers added afterwards are not called for this result.
        /// </summary>
        private void PopulateOpenResult(ProcessDocumentOrAttachmentEventHandler callBack, IOpenDocumentOrAttachmentResultsCollection results, ExtensibilityResult result,bool raiseEvent = true)
        {
            if (raiseEvent == true)
            {
                var arg = new ProcessDocumentOrAttachmentEventArg(result: result);
                TraceHelper.TraceEvent(callBack, typeof(ProcessDocumentOrAttachmentEventHandler), arg);
                // The null check goes to the helper as a lambda, so having no subscribers is not
                // an error. The handler call is dispatched through the async event helper.
                asyncEventHelper.RaiseAsyncEvent(() => callBack != null, () => callBack(this, arg));
            }
            // The collection is filled whether or not the event was raised, so polling works even
            // when raiseEvent is false.
            results?.NullCheck(i => i.InitializeCollection(result));
        }

        /// <summary>
        /// Reads SelectResultEvent into a local once, so the null test and the call work on the
        /// same delegate.
        /// </summary>
        private void PopulateSelectResult(ExtensibilityResult result, IDocumentInfoCollection selectedDocuments = null,
            IDocumentAttachmentInfoCollection selectedAttachments = null,bool raiseEvent = true)
        {
            if (raiseEvent == true)
            {
                var callBack = SelectResultEvent;
                var arg = new SelectDocumentOrAttachmentEventArg(result: result, selectedDocuments: selectedDocuments,
                    selectedAttachments: selectedAttachments);
                TraceHelper.TraceEvent(callBack, typeof(SelectDocumentOrAttachmentEventArg), arg);
                asyncEventHelper.RaiseAsyncEvent(() => callBack != null, () => callBack(this, arg));
            }
            // Unlike PopulateOpenResult, this always writes to the selectResult field and not to
            // an object passed in.
            selectResult?.NullCheck(i => i.InitializeResult(result, selectedDocuments, selectedAttachments));
        }
        #endregion

        #region Explicit interface implementations
        /// <summary>
        /// The explicit interface member forwards to the base class, which holds the authorization
        /// context shared by all operations.
        /// </summary>
        void IDocumentOpenDialogWithAttachmentsProxy.SetAuthorizationContext(IAuthorizationContext context) => base.SetAuthorizationContext(context);
        #endregion
    }
}
