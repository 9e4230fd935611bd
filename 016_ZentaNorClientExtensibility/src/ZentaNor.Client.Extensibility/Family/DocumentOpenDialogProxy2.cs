/*
 * Shows an open-document dialog on a background task for a read-only PDF open and records the
 * outcome in a results collection. Callers can poll that collection through
 * CheckOpenReadOnlyPdfResult or receive it through OpenReadOnlyPdfResultEvent. OpenReadOnlyPdf
 * journals the call and replaces the collection. The task then checks authentication and
 * integration state, reads two registry-backed option settings, builds the dialog view model,
 * shows the dialog, saves the settings and hands the dialog result to OpenDialogHelper.
 * Authentication failures, non-success processing results and exceptions thrown inside the task
 * are all written into the same collection through PopulateOpenResult.
 */
using ZentaNor.Client.COM;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Extensibility.Helpers;
using System;
using ZentaNor.Client.COM.Helpers;
using DecoratorAddin.Decorators;
using ZentaNor.Decorators.Contract;
using System.Reflection;

namespace ZentaNor.Client.Extensibility
{
    /// <summary>
    /// Relies on the base class for TryAuthenticateAndCheckIntegrationState and for the
    /// SetAuthorizationContext that the explicit interface member forwards to.
    /// </summary>
    public class DocumentOpenDialogProxy2 : Common.Contracts.AutorizationContextBase, IDocumentOpenDialogProxy2
    {
        private readonly IExceptionLogger exceptionLogger;
        private readonly IExtensibilityDialogFactory dialogFactory;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IPlatformConnectionStateProvider platformConnectionStateProvider;
        private readonly OpenDialogHelper openDialogHelper;
        /// <summary>
        /// Shared between OpenReadOnlyPdf, its background task and CheckOpenReadOnlyPdfResult. It
        /// is null until the first call and is replaced by every call, so a poller only sees the
        /// latest call's results.
        /// </summary>
        private IOpenResultsCollection openReadOnlyPdfResults;

        

        public DocumentOpenDialogProxy2(IExceptionLogger exceptionLogger,
                                       IExtensibilityDialogFactory dialogFactory,
                                       ITaskFactoryHelper taskFactoryHelper,
                                       IOfflineModeManager offlineModeManager,
                                       OpenDialogHelper openDialogHelper,
                                       IPlatformConnectionStateProvider platformConnectionStateProvider)
            : base(offlineModeManager)
        {
            this.exceptionLogger = exceptionLogger;
            this.dialogFactory = dialogFactory;
            this.taskFactoryHelper = taskFactoryHelper;
            this.openDialogHelper = openDialogHelper;
            this.platformConnectionStateProvider = platformConnectionStateProvider;
        }

        /// <summary>
        /// Passed with raiseEvent to every OpenDialogHelper reporting call, so the helper decides
        /// whether subscribers are notified.
        /// </summary>
        public event ProcessDocumentEventHandler OpenReadOnlyPdfResultEvent;
        [JournalMethod]
        public void OpenReadOnlyPdf(string navigationPath = null,
                                         string dialogTitle = null,
                                         [JournalParameter(Name = "file types")] string fileTypes = null,
                                         bool showBrowseLocal = false,
                                         [JournalParameter(Name = "multi select")] bool allowMultiSelection = false,
                                         [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null,
                                         bool raiseEvent = true,
                                         bool doNotShowActivity = false)
        {
            var journalParameters = new CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[]
                {
                    navigationPath,
                    dialogTitle,
                    fileTypes,
                    showBrowseLocal,
                    allowMultiSelection,
                    parentWindowHandle,
                    raiseEvent,
                    doNotShowActivity
               }
            };
            // Records the call in the journal before any work starts. This method has no matching
            // exit or exception call.
            this.IExtensibilityJournalDecorator.Value.OnEntry(journalParameters);

            // Created synchronously, before the task starts, so a CheckOpenReadOnlyPdfResult call
            // made right after this method returns gets this call's collection rather than the
            // previous one.
            openReadOnlyPdfResults = new OpenResultsCollection();

            taskFactoryHelper.StartNew(() =>
            {

                // The first lambda writes the operation result it receives into the results
                // collection. The second lets the check ask whether integration is disabled, and
                // offline mode is checked as well.
                bool proceed = TryAuthenticateAndCheckIntegrationState(
                    (operationResult) => { openDialogHelper.PopulateOpenResult(OpenReadOnlyPdfResultEvent, openReadOnlyPdfResults, operationResult, raiseEvent); },
                    () => platformConnectionStateProvider.IsIntegrationDisabled(),
                    checkOfflineMode: true,
                    parentWindowHandle: parentWindowHandle);

                // When the check fails, the callback above is the only place in this path where
                // the outcome is recorded, so the task just ends without showing a dialog.
                if (!proceed)
                {
                    return;
                }
                // Each setting yields whether the option is visible and whether it is ticked by
                // default. The defaults are kept so they can be passed back when saving after the
                // dialog closes.
                openDialogHelper.RetrieveOpenDialogRegistrySettings("ConvertToPdf", out var convertToPdfVisible, out var convertToPdfEnabledByDefault);
                openDialogHelper.RetrieveOpenDialogRegistrySettings("OpenAsNewVersion", out var openAsNewVersionVisible, out var openAsNewVersionEnabledByDefault);
                // The visibility flags are negated before being passed, so the view model receives
                // them as hide-style flags. The remaining literal arguments are fixed for this
                // path.
                var openDialogVm = openDialogHelper.CreateOpenDialogViewModel(showBrowseLocal,
                                                                              navigationPath,
                                                                              fileTypes,
                                                                              allowMultiSelection,
                                                                              false,
                                                                              dialogTitle,
                                                                              null,
                                                                              true,
                                                                              true,
                                                                              true,
                                                                              !convertToPdfVisible,
                                                                              !openAsNewVersionVisible,
                                                                              convertToPdfEnabledByDefault,
                                                                              openAsNewVersionEnabledByDefault,
                                                                              true);
                // The view model is disposed at the end of this block, so its Model, ConvertToPdf
                // and OpenAsNewVersion must be read inside it.
                using (openDialogVm)
                {
                    // Blocks the background task until the dialog closes. parentWindowHandle may
                    // be null.
                    var results = dialogFactory.ShowDialog<ZentaNor.Client.Presentation.Views.OpenDialogWindow>(parentWindowHandle, openDialogVm);
                    openDialogHelper.SaveOpenDialogRegistrySettings(results, openDialogVm, convertToPdfEnabledByDefault, openAsNewVersionEnabledByDefault);
                    // The primary mode follows the Convert to PDF checkbox: ticked gives
                    // ObtainAsPdf, unticked gives ObtainAs. ObtainAsReadOnlyPdf is passed
                    // alongside it, and the collection and event are handed over so the helper can
                    // record success itself.
                    var openDocumentResult = openDialogHelper.ProcessOpenDialogResult(results,
                                                                  openDialogVm.Model,
                                                                  openDialogVm.ConvertToPdf ? ObtainDocumentMode.ObtainAsPdf : ObtainDocumentMode.ObtainAs,
                                                                  ObtainDocumentMode.ObtainAsReadOnlyPdf,
                                                                  OpenReadOnlyPdfResultEvent,
                                                                  null,
                                                                  openReadOnlyPdfResults,
                                                                  null,
                                                                  true,
                                                                  openDialogVm.OpenAsNewVersion,
                                                                  true,
                                                                  raiseEvent
                                                                  );
                    // Only a non-success result is written here. A success is left to
                    // ProcessOpenDialogResult, which already received the collection.
                    if (openDocumentResult != ExtensibilityResult.Success)
                    {
                        openDialogHelper.PopulateOpenResult(OpenReadOnlyPdfResultEvent, openReadOnlyPdfResults, openDocumentResult, raiseEvent);
                    }
                }
            }, exception =>
            {
                // The exception is logged, and then UnexpectedError is written so a poller still
                // gets a final result instead of an unfinished collection.
                exceptionLogger.Log(exception, true);
                openDialogHelper.PopulateOpenResult(OpenReadOnlyPdfResultEvent, openReadOnlyPdfResults, ExtensibilityResult.UnexpectedError, raiseEvent);
            });
        }


        /// <summary>
        /// May return null before the first call, or a collection the background task is still
        /// filling.
        /// </summary>
        public IOpenResultsCollection CheckOpenReadOnlyPdfResult()
        {
            return openReadOnlyPdfResults;
        }

        void IDocumentOpenDialogProxy2.SetAuthorizationContext(IAuthorizationContext context)
        {
            SetAuthorizationContext(context);
        }




        /// <summary>
        /// The journal decorator is fetched from the factory on first use, not at construction.
        /// </summary>
        private Lazy<IExtensibilityJournalDecorator> IExtensibilityJournalDecorator = new Lazy<IExtensibilityJournalDecorator>(() => DecoratorFactories.ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>());


    }
}
