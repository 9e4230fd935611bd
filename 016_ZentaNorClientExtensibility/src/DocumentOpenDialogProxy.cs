/*
 * Shows a document open or select dialog on a background task once authentication and integration
 * checks pass, then reports the outcome through an event and through a stored result object that
 * callers can poll. Open, OpenAsReadonly and Select each create a new stored result before
 * starting their task, so CheckResult and CheckSelectResult return the object of the latest call,
 * whether or not its task has filled it yet. Exceptions from a task go to its error callback,
 * which logs them and reports Error the same way. Open derives the obtain mode from the dialog,
 * OpenAsReadonly fixes it to ReadOnly, and Select only returns information on the chosen
 * documents.
 */
using System;
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;

namespace ZentaNor.Client.Extensibility
{
    /// <summary>
    /// Implementation of the <see cref="IDocumentOpenDialogProxy" /> interface.
    /// </summary>
    public class DocumentOpenDialogProxy : Common.Contracts.AutorizationContextBase, IDocumentOpenDialogProxy
    {
        #region private variables

        private readonly IExceptionLogger exceptionLogger;
        private readonly IExtensibilityDialogFactory dialogFactory;
        private readonly AsyncEventHelper asyncEventHelper;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly OpenDialogHelper openDialogHelper;
        private readonly IPlatformConnectionStateProvider platformConnectionStateProvider;
        /// <summary>
        /// Shared by the background tasks of Open and OpenAsReadonly, which fill it, and by
        /// CheckResult, which reads it.
        /// </summary>
        private IOpenResultsCollection openResults;
        /// <summary>
        /// Shared by the Select task, which fills it, and by CheckSelectResult, which reads it.
        /// </summary>
        private ISelectResult selectResult;

        #endregion

        /// <summary>
        /// The offline mode manager goes only to the base authorization class and is not kept here.
        /// </summary>
        public DocumentOpenDialogProxy(IExceptionLogger exceptionLogger, IExtensibilityDialogFactory dialogFactory, AsyncEventHelper asyncEventHelper, ITaskFactoryHelper taskFactoryHelper, IOfflineModeManager offlineModeManager, OpenDialogHelper openDialogHelper, IPlatformConnectionStateProvider platformConnectionStateProvider)
            : base(offlineModeManager)
        {
            this.exceptionLogger = exceptionLogger;
            this.dialogFactory = dialogFactory;
            this.asyncEventHelper = asyncEventHelper;
            this.taskFactoryHelper = taskFactoryHelper;
            this.openDialogHelper = openDialogHelper;
            this.platformConnectionStateProvider = platformConnectionStateProvider;
        }

        /// <summary>
        /// Raised through the open dialog helper, which receives this event on every open result
        /// path.
        /// </summary>
        public event ProcessDocumentEventHandler OpenResultEvent;

        /// <summary>
        /// Raised from PopulateSelectResult when the caller asks for events.
        /// </summary>
        public event SelectResultEventHandler SelectResultEvent;

        #region public methods

        [JournalMethod]
        public void Open(string navigationPath = null, [JournalParameter(Name = "file types")] string fileTypes = null, bool showBrowseLocal = false, [JournalParameter(Name = "multi select")] bool allowMultiSelection = false, [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            // Replaced before the task starts, so a poll made after this call never returns the
            // previous call's results.
            openResults = new OpenResultsCollection();
            taskFactoryHelper.StartNew(() =>
            {
                    // The first callback reports a check's result through the same populate path
                    // as the dialog outcome; the dialog is shown only when this returns true.
                    if (this.TryAuthenticateAndCheckIntegrationState(
                          operationResult => openDialogHelper.PopulateOpenResult(OpenResultEvent, openResults, operationResult, raiseEvent),
                          () => platformConnectionStateProvider.IsIntegrationDisabled(false),
                          parentWindowHandle: parentWindowHandle))
                    {
                        // The view model is disposed once the dialog result has been processed.
                        using (var viewModel = openDialogHelper.CreateOpenDialogViewModel(showBrowseLocal: showBrowseLocal, navigationPath: navigationPath, fileTypes: fileTypes, allowMultiSelection: allowMultiSelection))
                        {
                            var dialogResult = dialogFactory.ShowDialog<OpenDialogWindow>(parentWindowHandle, viewModel);
                            // Unlike OpenAsReadonly, the primary obtain mode here depends on what
                            // the user picked in the dialog.
                            var obtainMode = openDialogHelper.GetObtainMode(viewModel.Model.Result);
                            var operationResult = openDialogHelper.ProcessOpenDialogResult(dialogResult, viewModel.Model, obtainMode, ObtainDocumentMode.ReadOnlyAttachment, OpenResultEvent, openResultsCollection: openResults, raiseEvent: raiseEvent);
                            // NotSet is not passed on here, so the open result is populated only
                            // for a definite outcome.
                            if (operationResult != ExtensibilityResult.NotSet)
                            {
                                openDialogHelper.PopulateOpenResult(OpenResultEvent, openResults, operationResult, raiseEvent);
                            }
                        }
                    }
            }, (ex) =>
            {
                // Reporting Error after logging means both event listeners and pollers still get
                // an outcome when the task throws.
                exceptionLogger.Log(ex);
                openDialogHelper.PopulateOpenResult(OpenResultEvent, openResults, ExtensibilityResult.Error, raiseEvent);
            });
        }

        /// <summary>
        /// Same flow as Open, but with a caller-supplied window title and the primary obtain mode
        /// fixed to ReadOnly.
        /// </summary>
        [JournalMethod]
        public void OpenAsReadonly(string navigationPath = null, string dialogTitle = null, [JournalParameter(Name = "file types")] string fileTypes = null, bool showBrowseLocal = false, [JournalParameter(Name = "multi select")] bool allowMultiSelection = false, [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            openResults = new OpenResultsCollection();
            taskFactoryHelper.StartNew(() =>
            {
                if (this.TryAuthenticateAndCheckIntegrationState(
                      operationResult => openDialogHelper.PopulateOpenResult(OpenResultEvent, openResults, operationResult, raiseEvent),
                      () => platformConnectionStateProvider.IsIntegrationDisabled(false),
                      parentWindowHandle: parentWindowHandle))
                {
                    using (var viewModel = openDialogHelper.CreateOpenDialogViewModel(showBrowseLocal: showBrowseLocal, navigationPath: navigationPath, fileTypes: fileTypes, allowMultiSelection: allowMultiSelection, windowTitle: dialogTitle))
                    {
                        var dialogResult = dialogFactory.ShowDialog<OpenDialogWindow>(parentWindowHandle, viewModel);
                        // Both modes are fixed here: ReadOnly as the primary mode and
                        // ReadOnlyAttachment as the second.
                        var operationResult = openDialogHelper.ProcessOpenDialogResult(dialogResult, viewModel.Model, ObtainDocumentMode.ReadOnly, ObtainDocumentMode.ReadOnlyAttachment, OpenResultEvent, openResultsCollection: openResults, raiseEvent: raiseEvent);
                        if (operationResult != ExtensibilityResult.NotSet)
                        {
                            openDialogHelper.PopulateOpenResult(OpenResultEvent, openResults, operationResult, raiseEvent);
                        }
                    }
                }
            }, (ex) =>
            {
                exceptionLogger.Log(ex);
                openDialogHelper.PopulateOpenResult(OpenResultEvent, openResults, ExtensibilityResult.Error, raiseEvent);
            });

        }

        /// <summary>
        /// Reuses the open dialog to pick documents: local browsing is off, navigation starts from
        /// an empty path, and the open button shows the given caption.
        /// </summary>
        [JournalMethod]
        public void Select(string dialogTitle, string selectButtonCaption, [JournalParameter(Name = "file types")] string fileTypes, [JournalParameter(Name = "multi select")] bool allowMultiSelection = false, [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            selectResult = new SelectResult();
            taskFactoryHelper.StartNew(() =>
            {
                if (this.TryAuthenticateAndCheckIntegrationState(
                     operationResult => PopulateSelectResult(operationResult, null, raiseEvent),
                     () => platformConnectionStateProvider.IsIntegrationDisabled(false),
                     parentWindowHandle: parentWindowHandle))
                {
                    using (var viewModel = openDialogHelper.CreateOpenDialogViewModel(showBrowseLocal: false, navigationPath: "", fileTypes: fileTypes, allowMultiSelection: allowMultiSelection, windowTitle: dialogTitle, openButtonCaption: selectButtonCaption))
                    {
                        var dialogResult = dialogFactory.ShowDialog<OpenDialogWindow>(parentWindowHandle, viewModel);
                        // This local shadows the selectResult field; Item1 is the outcome and
                        // Item2 the chosen documents.
                        var selectResult = openDialogHelper.ProcessSelectDialogResult(dialogResult, viewModel.Model);

                        // When no documents come back, null is passed on as it is rather than as
                        // an empty collection.
                        PopulateSelectResult(selectResult.Item1, selectResult.Item2 != null ? new DocumentInfoCollection(selectResult.Item2) : null, raiseEvent: raiseEvent);
                    }
                }
            }, (ex) =>
            {
                exceptionLogger.Log(ex);
                PopulateSelectResult(ExtensibilityResult.Error, null, raiseEvent);
            });
        }

        /// <summary>
        /// Polling counterpart of OpenResultEvent for callers that do not subscribe.
        /// </summary>
        public IOpenResultsCollection CheckResult()
        {
            return openResults;
        }

        /// <summary>
        /// Polling counterpart of SelectResultEvent.
        /// </summary>
        public ISelectResult CheckSelectResult()
        {
            return selectResult;
        }
        #endregion
        #region private methods

        /// <summary>
        /// Reports a select outcome the way PopulateOpenResult reports an open outcome: optionally
        /// as an event, then into the stored result.
        /// </summary>
        private void PopulateSelectResult(ExtensibilityResult result, IDocumentInfoCollection selectedDocuments, bool raiseEvent = true)
        {
            if (raiseEvent)
            {
                // Copying the delegate first means the null test and the call both use the same
                // subscriber list, even if a handler unsubscribes in between.
                var callBack = SelectResultEvent;
                var eventArg = new SelectEventArg(result, selectedDocuments);
                TraceHelper.TraceEvent(callBack, typeof(SelectEventArg), eventArg);
                // The first lambda lets the helper skip raising when nobody is subscribed, and the
                // second invokes the captured delegate with this proxy as the sender.
                asyncEventHelper.RaiseAsyncEvent(() => callBack != null,
                    () => callBack(this, eventArg));
            }

            // The stored result is initialized whether or not the event was raised, so polling
            // works with raiseEvent set to false.
            selectResult.NullCheck(sr => sr.InitializeResult(result, selectedDocuments));
        }

        #endregion

        /// <summary>
        /// The explicit interface implementation forwards to the base class, which holds the
        /// authorization context used by the authentication checks.
        /// </summary>
        void IDocumentOpenDialogProxy.SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
        }
    }
}
