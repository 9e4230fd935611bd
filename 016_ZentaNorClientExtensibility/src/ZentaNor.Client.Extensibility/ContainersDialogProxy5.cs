/*
 * Shows a container selection dialog on a background task for an extensibility caller and reports
 * the chosen cabinet, container, file name and profile attributes.
 * ShowExtendedContainerSelectionDialog3 resets the shared result field, then the task
 * authenticates, configures a freshly resolved ContainerSelectionDialogViewModel, shows the dialog
 * and routes success, cancellation, the authentication outcome or an exception into
 * PopulateContainerSelectionWithFileNameResult. That method can raise
 * ExtendedContainerSelection3ResultEvent asynchronously and also fills the shared result object.
 * Callers that do not subscribe to the event can poll that object through
 * CheckExtendedContainerSelectionDialogResult3.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Enums;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Client.COM.Helpers;

namespace ZentaNor.Client.Extensibility
{
    /// <summary>
    /// Gets its offline-mode handling and TryAuthenticate from AutorizationContextBase, which
    /// receives the offline mode manager through the constructor.
    /// </summary>
    public class ContainersDialogProxy5 : Common.Contracts.AutorizationContextBase, IContainersDialogProxy5
    {

        private readonly AsyncEventHelper asyncEventHelper;
        private readonly IExtensibilityDialogFactory dialogFactory;
        private readonly IInjectionContainer container;
        private readonly IExceptionLogger exceptionLogger;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IZentaNorAdapter documentsAdapter;

        /// <summary>
        /// Result object that callers poll. It is replaced with a new, uninitialized instance at
        /// the start of each dialog call and filled once the background task reaches an outcome.
        /// </summary>
        private IExtendedContainerSelectionResult extendedContainerSelectionResult;
        
        public ContainersDialogProxy5(IExtensibilityDialogFactory dialogFactory, IInjectionContainer container, IExceptionLogger exceptionLogger, ITaskFactoryHelper taskFactoryHelper, AsyncEventHelper asyncEventHelper, IZentaNorAdapter documentsAdapter, IOfflineModeManager offlineModeManager) : base(offlineModeManager)
        {
            this.asyncEventHelper = asyncEventHelper;
            this.container = container;
            this.documentsAdapter = documentsAdapter;
            this.dialogFactory = dialogFactory;
            this.exceptionLogger = exceptionLogger;
            this.taskFactoryHelper = taskFactoryHelper;
        }

        public event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection3ResultEvent;

        public void ShowExtendedContainerSelectionDialog3(
            string dialogTitle,
            string selectButtonCaption,
            [JournalParameter(Name = "cabinet")]string cabinetId = null,
            IProfileAttributesCollection attributes = null,
            [JournalParameter(Name = "allow cabinet selection")]bool allowCabinetSelection = true,
            [JournalParameter(Name = "show file name editor")]bool showFileNameEditor = false,
            [JournalParameter(Name = "document name")] string initialFileName = null,
            [JournalParameter(Name = "navigation path")]string initialNavigationPath = null,
            bool showProfileAttributes = true,
            [JournalParameter(Name = "parent window")]object parentWindowHandle = null,
            [JournalParameter]bool hideCollabSpaces = false,
            [JournalParameter]bool loadEmailProfileAttributes = false,
            bool raiseEvent = true)
        {
            // The raw parent window object is turned into a handle here, on the calling thread,
            // before the task starts, so that authentication and the dialog can both be parented
            // to it.
            var parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

            // Reset before the task starts, so a poll made while the dialog is still open sees a
            // fresh result that InitializeResult has not yet filled.
            extendedContainerSelectionResult = new ExtendedContainerSelectionResult();
            taskFactoryHelper.StartNew(() =>
            {
                // When authentication does not succeed, the task stops here. Any outcome that
                // authentication reports goes through the same result path, with the caller's
                // raiseEvent setting.
                if (!TryAuthenticate(operationResult => PopulateContainerSelectionWithFileNameResult(operationResult, raiseEvent: raiseEvent), true, parentHandle))
                {
                    return;
                }

                // The view model is resolved inside the task, so each dialog call gets the
                // instance the container returns at that moment.
                var viewModel = container.Resolve<ContainerSelectionDialogViewModel>();

                // The cabinet metadata comes from the caller's cabinet id and attributes and is
                // handed to the view model as its fourth argument.
                var onClickCabinetMetaData = ProfileAttributeDataHelper.RetrieveCabinetMetaData(documentsAdapter,
                    cabinetId,
                    attributes);

                // The sixth argument is true only when initialNavigationPath is not blank. Cabinet
                // selection passes null when cabinets may be selected and otherwise the cabinet
                // storage item types. The initial file name is trimmed only when the editor is
                // shown, for example "  Memo " becomes "Memo"; with the editor hidden, an empty
                // string is passed.
                viewModel.Initialize(
                    dialogTitle,
                    selectButtonCaption,
                    onClickCabinetMetaData,
                    initialNavigationPath,
                    showProfileAttributes,
                    !string.IsNullOrWhiteSpace(initialNavigationPath),
                    allowCabinetSelection ? null : StorageItemTypeHelper.CabinetStorageItemTypes,
                    showFileNameEditor,
                    showFileNameEditor ? initialFileName?.Trim() : string.Empty,
                    loadEmailProfileAttributes);

                // True only when neither the file name editor nor the profile attributes are
                // shown. For example, showFileNameEditor false with showProfileAttributes true
                // gives false.
                viewModel.TriggerDefaultButtonOnSecondEnter = !(showFileNameEditor || showProfileAttributes);
                viewModel.AutomationIdPrefix = "Extensibility_";

                // When hideCollabSpaces is set, both the collaboration spaces root type and single
                // collaboration space items are put on the navigation tree's ignore list; null
                // leaves nothing ignored.
                viewModel.NavigationTreeViewModel.ItemTypesToIgnore = hideCollabSpaces ? new List<StorageItemType>
                {
                    StorageItemType.CollaborationSpaces,
                    StorageItemType.CollaborationSpace
                } : null;

                // A null dialog result is mapped to false, so it goes to the UserCancelled branch
                // just as an explicit false does.
                if (dialogFactory.ShowDialog<ContainerSelectionDialog>(parentHandle, viewModel).NullCheck(i => i.Value, false))
                {
                    IProfileAttributesCollection profileAttributes = null;
                    // Attributes are converted only when they were shown, so with
                    // showProfileAttributes false the result carries null profile attributes.
                    if (showProfileAttributes)
                    {
                        profileAttributes = Common.Contracts.ProfileAttributeHelper.ToExtensibilityProfileAttributes(viewModel.AttributesData);
                    }
                    // If the navigation tree has no populated directory, the container id is null;
                    // the path and cabinet id come from the view model's own getters.
                    PopulateContainerSelectionWithFileNameResult(
                        ExtensibilityResult.Success,
                        containerPath: viewModel.GetContainerFullPath(),
                        cabinetId: viewModel.GetSelectedCabinetId(),
                        containerId: viewModel.NavigationTreeViewModel.PopulatedDirectory.NullCheck(i => i.Id, null),
                        fileName: viewModel.FileName?.Trim(),
                        profileAttributes: profileAttributes,
                        raiseEvent: raiseEvent);
                }
                else
                {
                    PopulateContainerSelectionWithFileNameResult(ExtensibilityResult.UserCancelled, raiseEvent: raiseEvent);
                }
            }, e =>
            {
                // Any exception from the task body is logged here, and the caller then receives a
                // Failure result instead of no result.
                exceptionLogger.Log(e, true, false);

                PopulateContainerSelectionWithFileNameResult(ExtensibilityResult.Failure, raiseEvent: raiseEvent);
            });
        }

        public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult3()
        {
            return extendedContainerSelectionResult;
        }

        /// <summary>
        /// Single reporting point for every outcome of the dialog. Only result is required; the
        /// other values default to null for the cancel, failure and authentication paths.
        /// </summary>
        private void PopulateContainerSelectionWithFileNameResult(ExtensibilityResult result,
                                                                  string containerPath = null,
                                                                  string cabinetId = null,
                                                                  string containerId = null,
                                                                  string fileName = null,
                                                                  IProfileAttributesCollection profileAttributes = null,
                                                                  bool raiseEvent = true)
        {
            // With raiseEvent false, no event is traced or raised, and the outcome reaches the
            // caller only through the polled result object.
            if (raiseEvent)
            {
                // One event argument instance is built and shared by the trace call and the event
                // handlers.
                var extendedContainerSelectionResultEventArg =
                    new ExtendedContainerSelectionResultEventArg(result,
                        containerPath,
                        cabinetId,
                        containerId,
                        fileName,
                        profileAttributes);
                TraceHelper.TraceEvent(ExtendedContainerSelection3ResultEvent,
                    typeof(ExtendedContainerSelectionResultEventArg),
                    extendedContainerSelectionResultEventArg);

                // The subscriber check is passed as a delegate, so it is evaluated when the async
                // helper raises the event and not when the argument is built.
                asyncEventHelper.RaiseAsyncEvent(
                    () => ExtendedContainerSelection3ResultEvent != null,
                    () =>
                    {
                        ExtendedContainerSelection3ResultEvent(this, extendedContainerSelectionResultEventArg);
                    });
            }


            // Runs whether or not the event was raised, so the polled result matches what
            // subscribers received.
            extendedContainerSelectionResult.NullCheck(i =>
            {
                i.InitializeResult(result,
                    containerPath,
                    cabinetId,
                    containerId,
                    fileName,
                    profileAttributes);
            });
        }

        private IProfileAttributesCollection ToExtensibilityProfileAttributes(ProfileAttributesReactiveList profileAttrs)
        {
            var result = new ProfileAttributesCollection();

            foreach (var profileAttribute in profileAttrs)
            {
                result.Add(profileAttribute.Model.ToExtensibilityProfileAttribute());
            }

            return result;
        }

        /// <summary>
        /// Explicit interface implementation, so this forwarding to the base authorization context
        /// is reachable only through IContainersDialogProxy6's counterpart interface,
        /// IContainersDialogProxy5.
        /// </summary>
        void IContainersDialogProxy5.SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
        }
    }
}
