/*
 * Shows two modal dialogs on a background task and reports what the user did: choosing a container
 * (a cabinet location with optional profile attributes), or adding a favorite workspace for a
 * cabinet. Each Show method first replaces its result field with a fresh, empty result object,
 * then starts the work through taskFactoryHelper. Every path through the task (failed
 * authentication, cancel, save or exception) ends in a Populate helper. That helper can raise the
 * matching event and then fills the stored result, so callers can either subscribe to the event or
 * poll through the Check methods.
 */
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.Interfaces;
using System;
using System.Linq;

namespace ZentaNor.Client.Extensibility
{
    public class ContainersDialogProxy : Common.Contracts.AutorizationContextBase, IContainersDialogProxy
    {
        /// <summary>
        /// Raises the result events asynchronously, so subscribers are not called on the dialog
        /// task's own call path.
        /// </summary>
        private readonly AsyncEventHelper asyncEventHelper;
        private readonly IExtensibilityDialogFactory dialogFactory;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IZentaNorAdapter documentsAdapter;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IInjectionContainer container;
        /// <summary>
        /// Replaced on each ShowAddFavoriteWorkspaceDialog call and filled later by the background
        /// task; CheckAddFavoriteWorkspaceResult hands out this same instance.
        /// </summary>
        private IAddFavoriteWorkspaceResult addFavoriteWorkspaceResult;
        /// <summary>
        /// Replaced on each ShowContainerSelectionDialog call and filled later by the background
        /// task; CheckContainerSelectionResult returns it.
        /// </summary>
        private IContainerSelectionResult containerSelectionResult;

        public ContainersDialogProxy(
            IInjectionContainer container,
            AsyncEventHelper asyncEventHelper,
            IExtensibilityDialogFactory dialogFactory,
            ITaskFactoryHelper taskFactoryHelper,
            IZentaNorAdapter documentsAdapter,
            IExceptionLogger exceptionLogger,
            IOfflineModeManager offlineModeManager)
            : base(offlineModeManager)
        {
            this.exceptionLogger = exceptionLogger;
            this.container = container;
            this.dialogFactory = dialogFactory;
            this.taskFactoryHelper = taskFactoryHelper;
            this.documentsAdapter = documentsAdapter;
            this.asyncEventHelper = asyncEventHelper;
        }

        public event ContainerSelectionResultEventHandler ContainerSelectionResultEvent;

        public event AddFavoriteWorkspaceResultEventHandler AddFavoriteWorkspaceResultEvent;

        [JournalMethod]
        public void ShowContainerSelectionDialog(string dialogTitle, string selectButtonCaption, [JournalParameter(Name = "cabinet")] string cabinetId = null, IProfileAttributesCollection attributes = null, [JournalParameter(Name = "navigation path")] string initialNavigationPath = null, bool showProfileAttributes = true, [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true)
        {
            // Reset happens synchronously, before the task starts, so a caller polling right after
            // this call sees a new, not-yet-initialized result rather than the previous outcome.
            containerSelectionResult = new ContainerSelectionResult();
            taskFactoryHelper.StartNew(
                () =>
                {
                    // When authentication does not succeed, the method returns without a dialog;
                    // the outcome is reported only through the callback handed to TryAuthenticate.
                    if (!TryAuthenticate(
                        result => PopulateContainerSelectionResult(result, raiseEvent: raiseEvent),
                        true,
                        parentWindowHandle))
                    {
                        return;
                    }

                    var viewModel = container.Resolve<ContainerSelectionDialogViewModel>();

                    // Cabinet metadata is built from either the cabinet id or the supplied
                    // attributes and becomes the dialog's starting cabinet.
                    var initialCabinet = ProfileAttributeDataHelper.RetrieveCabinetMetaData(
                        documentsAdapter, cabinetId, attributes, false);

                    // The last argument is true only when a non-blank initial navigation path was
                    // given.
                    viewModel.Initialize(
                        dialogTitle,
                        selectButtonCaption,
                        initialCabinet,
                        initialNavigationPath,
                        showProfileAttributes,
                        !string.IsNullOrWhiteSpace(initialNavigationPath));
                    // The second-Enter behaviour is enabled only when the profile attributes panel
                    // is hidden.
                    viewModel.TriggerDefaultButtonOnSecondEnter = !showProfileAttributes;
                    viewModel.AutomationIdPrefix = "Extensibility_";

                    // The dialog's nullable return is unwrapped with false as the fallback, so
                    // only an explicit true counts as a save; anything else falls through to the
                    // cancelled result.
                    if (dialogFactory.ShowDialog<ContainerSelectionDialog>(parentWindowHandle, viewModel)
                        .NullCheck(i=> i.Value, false))
                    {
                        IProfileAttributesCollection profileAttributes = null;

                        // Attributes are converted only when they were shown; otherwise the saved
                        // result carries null attributes.
                        if (showProfileAttributes)
                        {
                            profileAttributes = viewModel.AttributesData.ToExtensibilityProfileAttributes();
                        }

                        PopulateContainerSelectionResult(
                            ExtensibilityResult.saved,
                            viewModel.GetContainerFullPath(),
                            viewModel.GetSelectedCabinetId(),
                            viewModel.NavigationTreeViewModel.PopulatedDirectory.NullCheck(i => i.Id),
                            profileAttributes,
                            raiseEvent);
                        return;
                    }

                    PopulateContainerSelectionResult(
                        ExtensibilityResult.cancelled,
                        raiseEvent: raiseEvent);
                },
                e =>
                {
                    exceptionLogger.Log(e, true);
                    PopulateContainerSelectionResult(
                        ExtensibilityResult.error,
                        raiseEvent: raiseEvent);
                });
        }

        [JournalMethod]
        public void ShowAddFavoriteWorkspaceDialog([JournalParameter(Name = "cabinet")] string cabinetID, [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true)
        {
            // Same reset-before-start pattern as the container dialog, so Check returns the fresh
            // result for this request.
            addFavoriteWorkspaceResult = new AddFavoriteWorkspaceResult();
            taskFactoryHelper.StartNew(
                () =>
                {
                    if (!TryAuthenticate(
                        result => PopulateAddFavoriteWorkspaceResult(result, raiseEvent: raiseEvent),
                        true,
                        parentWindowHandle))
                    {
                        return;
                    }

                    var operationResult = documentsAdapter.GetCabinetInfo(cabinetID);
                    // A missing cabinet, or one whose WorkspaceAttributeId is 0, is reported as an
                    // error and no dialog is shown.
                    if (!operationResult.HasResult || operationResult.Result.WorkspaceAttributeId == 0)
                    {
                        PopulateAddFavoriteWorkspaceResult(
                            ExtensibilityResult.error,
                            raiseEvent: raiseEvent);
                        return;
                    }

                    var viewModel = container.Resolve<AddWorkspaceViewModel>();
                    // Only the cabinet's Id and Name are copied into the storage item the view
                    // model starts from.
                    viewModel.InitializeViewModel(new StorageItemInfo
                    {
                        Id = operationResult.Result.Id,
                        Name = operationResult.Result.Name,
                        ItemType = StorageItemType.Cabinet,
                    }, true, true);
                    if (dialogFactory.ShowDialog<AddWorkspaceWindow>(parentWindowHandle, viewModel)
                        .NullCheck(i => i.Value, false))
                    {
                        // Each edited attribute model is converted to its extensibility form, then
                        // loaded into a new collection through its textual representation.
                        var attributes = viewModel.ProfileAttributeViewModels
                            .Select(i => i.Model.ToExtensibilityProfileAttribute())
                            .ToList();

                        var extensibilityAttributeCollection = new ProfileAttributesCollection();
                        extensibilityAttributeCollection.InitializeFromTextualRepresentation(attributes);

                        // AddedItem may be null after a save, in which case the workspace id is
                        // null.
                        PopulateAddFavoriteWorkspaceResult(
                            ExtensibilityResult.saved,
                            viewModel.AddedItem?.Id,
                            extensibilityAttributeCollection,
                            raiseEvent);
                        return;
                    }

                    PopulateAddFavoriteWorkspaceResult(
                        ExtensibilityResult.cancelled,
                        raiseEvent: raiseEvent);
                },
                e =>
                {
                    exceptionLogger.Log(e, true);
                    PopulateAddFavoriteWorkspaceResult(
                        ExtensibilityResult.error,
                        raiseEvent: raiseEvent);
                });
        }

        /// <summary>
        /// Returns the result object created by the last ShowAddFavoriteWorkspaceDialog call; until
        /// its task finishes, that object has not been initialized.
        /// </summary>
        public IAddFavoriteWorkspaceResult CheckAddFavoriteWorkspaceResult()
        {
            return addFavoriteWorkspaceResult;
        }

        public IContainerSelectionResult CheckContainerSelectionResult()
        {
            return containerSelectionResult;
        }

        /// <summary>
        /// Common exit for every container-selection outcome; only the result code is required, the
        /// other values default to null for cancel and error.
        /// </summary>
        private void PopulateContainerSelectionResult(
            ExtensibilityResult result,
            string containerPath = null,
            string cabinetId = null,
            string containerId = null,
            IProfileAttributesCollection profileAttributes = null,
            bool raiseEvent = true)
        {
            // With raiseEvent false, no event is traced or raised and the outcome is available
            // only through polling.
            if (raiseEvent)
            {
                var eventArg = new ContainerSelectionResultEventArg(result, containerPath, cabinetId, containerId, profileAttributes);
                TraceHelper.TraceEvent(ContainerSelectionResultEvent, typeof(ContainerSelectionResultEventArg), eventArg);
                // The first delegate checks for subscribers before the second invokes the event
                // with the already-built argument.
                asyncEventHelper.RaiseAsyncEvent(() => ContainerSelectionResultEvent != null, () => ContainerSelectionResultEvent(this, eventArg));
            }

            // The stored result is filled after the event is queued; event handlers get their data
            // from eventArg, not from this object.
            containerSelectionResult
                .NullCheck(i => i.InitializeResult(result, containerPath, cabinetId, containerId, profileAttributes));
        }

        private void PopulateAddFavoriteWorkspaceResult(
            ExtensibilityResult result,
            string workspaceId = null,
            IProfileAttributesCollection attributes = null,
            bool raiseEvent = true)
        {
            // Same pattern as the container helper: optional traced asynchronous event, then the
            // polled result is filled.
            if (raiseEvent)
            {
                var eventArg = new AddFavoriteWorkspaceResultEventArg(result, workspaceId, attributes);
                TraceHelper.TraceEvent(AddFavoriteWorkspaceResultEvent, typeof(AddFavoriteWorkspaceResultEventArg), eventArg);
                asyncEventHelper.RaiseAsyncEvent(() => AddFavoriteWorkspaceResultEvent != null, () => AddFavoriteWorkspaceResultEvent(this, eventArg));
            }

            addFavoriteWorkspaceResult
                .NullCheck(i => i.InitializeResult(result, workspaceId, attributes));
        }

        /// <summary>
        /// Explicit interface member that forwards to the base class, so the context is stored
        /// where TryAuthenticate is implemented.
        /// </summary>
        void IContainersDialogProxy.SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
        }
    }
}
