/*
 * Builds the view model behind a list of repository items. It stores the injected services, sets
 * default sort and view state, and creates ReactiveUI commands. Each command is routed to a
 * handler method through SubscribeUISafe or SubscribeSafe, with exceptionLogger passed to every
 * such call. Selection, context-menu and dialog activity are merged into shared observable streams
 * that reset requested version data and drive version loading. Most command and observable
 * subscriptions are tied to the view model's lifetime with DisposeWith(this).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.COM;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Client.Presentation.ViewModels.ModifyAccess;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.DocumentUploader.Contracts.Models;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Logger;
using ReactiveUI;
using WorkspacesViewTypes = ZentaNor.Client.Common.Contracts.Infrastructure.WorkspacesViewTypes;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// Represents the view model for the NdItemsList.
    /// </summary>
    /// <seealso cref="ViewModelReactiveObject" />
    public partial class NdItemsListViewModel : ViewModelReactiveObject
    {
        public NdItemsListViewModel(IExceptionLogger exceptionLogger,
                                    IDialogFactory dialogFactory,
                                    IInjectionContainer injectionContainer,
                                    INdFileExplorerAdapter ndFileExplorerAdapter,
                                    ViewModelFactory viewModelFactory,
                                    IEchoingServiceAdapter echoingServiceAdapter,
                                    IMessageProvider messageProvider,
                                    DirectoryContentIsNotAvailableOverlayPanelViewModel directoryContentIsNotAvailableOverlayPanelViewModel,
                                    IItemContentProvider<DirectoryContentItemViewModel> itemContentProvider,
                                    LockDocumentDialogViewModel lockDocumentDialogViewModel,
                                    IEnvironmentHelper environmentHelper,
                                    ISplunkEventsPublisher splunkEventsPublisher,
                                    IDlpRuleChecker dlpRuleChecker,
                                    IModifyAccessHelper modifyAccessHelper,
                                    IDocumentActualityOfContentConfirmationHelper documentActualityOfContentConfirmationHelper,
                                    IRegistrySettingsReader registrySettingsReader)
        {
            // Initial and maximum count are both one, so at most one caller can hold this lock at
            // a time.
            lockSemaphore = new(1, 1);
            this.exceptionLogger = exceptionLogger;
            this.injectionContainer = injectionContainer;
            this.viewModelFactory = viewModelFactory;
            this.dialogFactory = dialogFactory;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.directoryContentIsNotAvailableOverlayPanelViewModel = directoryContentIsNotAvailableOverlayPanelViewModel;
            // The overlay panel is disposed together with this view model, so the two share one
            // lifetime.
            this.directoryContentIsNotAvailableOverlayPanelViewModel.DisposeWith(this);
            this.itemContentProvider = itemContentProvider;
            this.lockDocumentDialogViewModel = lockDocumentDialogViewModel;
            this.messageProvider = messageProvider;
            this.environmentHelper = environmentHelper;
            this.dlpRuleChecker = dlpRuleChecker;
            this.modifyAccessHelper = modifyAccessHelper;
            this.splunkEventsPublisher = splunkEventsPublisher;
            this.documentActualityOfContentConfirmationHelper = documentActualityOfContentConfirmationHelper;
            this.registrySettingsReader = registrySettingsReader;
            // Items are sorted by LastModified, newest first, until the user picks another column.
            CurrentSortColumnInfo = new("LastModified", 7, ListSortDirection.Descending);
            ColumnsToShow = new List<RepositoryBrowserDetailColumnViewModel>();
            selectedFileNameEditors = new ReactiveList<EntryNameViewModel>();
            WorkspacesViewType = WorkspacesViewTypes.Details;
            VersionDetailDialogApplyButtonCaption = Properties.Resources.Open;
            IsNavigationEnabled = true;
            ViewUnloaded = ReactiveCommand.Create()
                .OnExecuteCompleted(ViewUnloadedHandler)
                .DisposeWith(this);
            ViewLoaded = ReactiveCommand.Create()
                .OnExecuteCompleted(ViewLoadedHandler)
                .DisposeWith(this);
            DocumentSelectedCommand = ReactiveCommand.Create().DisposeWith(this);
            // WhenAnyValue emits the current value when subscribed, so HandleMultiSelect also runs
            // once here with the initial EnableMultiSelect value, not only on later changes.
            this.WhenAnyValue(viewModel => viewModel.EnableMultiSelect)
                .SubscribeUISafe(HandleMultiSelect, this.exceptionLogger)
                .DisposeWith(this);

            // This yields true only while HasSelectedItemWithActiveRenamingProcess is false. Open,
            // OpenAsNewDocument, Print, OpenAsReadOnly, OpenAsNewVersionCommand and
            // RespondEmailCommand all share it, so none of them can run while a selected item is
            // being renamed.
            var canExecuteHandler =
                this.WhenAny(
                    vm => vm.HasSelectedItemWithActiveRenamingProcess,
                    selectedButInActiveRenameProcess =>
                    {
                        return !selectedButInActiveRenameProcess.Value;
                    });
            Open = ReactiveCommand.Create(canExecuteHandler).DisposeWith(this);
            // The command parameter is ignored; HandleOpen receives whatever SelectedItem is at
            // the moment the command executes.
            Open
                .Select(x => SelectedItem).SubscribeUISafe(HandleOpen, exceptionLogger)
                .DisposeWith(this);

            OpenVersions = ReactiveCommand.Create();
            OpenVersions
                .SubscribeUISafe(HandleOpenVersions, this.exceptionLogger)
                .DisposeWith(this);

            OpenAsNewDocument = ReactiveCommand.Create(canExecuteHandler).DisposeWith(this);
            OpenAsNewDocument
                .SubscribeUISafe(HandleOpenAsNewDocument, exceptionLogger)
                .DisposeWith(this);

            Print = ReactiveCommand.Create(canExecuteHandler).DisposeWith(this);
            // The multi-selection is printed if it is non-empty; otherwise the single SelectedItem
            // is wrapped in a list; otherwise an empty array results. The Where filter then drops
            // empty sets and any set with an IsUnsupportedByStandardProfile item. For example,
            // three selected items where one is unsupported print nothing at all.
            Print
                .Select(x => SelectedItems.Count > 0 ? (IEnumerable<DirectoryContentItemViewModel>)SelectedItems : SelectedItem != null ? new List<DirectoryContentItemViewModel>{ SelectedItem } : (IEnumerable<DirectoryContentItemViewModel>)Array.Empty<DirectoryContentItemViewModel>())
                .StartWith()
                .Where(x=> x!= null && x.Any() && x.All(t=>!t.IsUnsupportedByStandardProfile))
                .SubscribeUISafe(HandlePrint, exceptionLogger)
                .DisposeWith(this);

            OpenAsReadOnly = ReactiveCommand.Create(canExecuteHandler).DisposeWith(this);
            OpenAsReadOnly.SubscribeSafe(HandleOpenAsReadOnly, exceptionLogger).DisposeWith(this);

            OpenAsNewVersionCommand = ReactiveCommand.Create(canExecuteHandler).DisposeWith(this);
            OpenAsNewVersionCommand.SubscribeSafe(HandleOpenAsNewVersion, exceptionLogger).DisposeWith(this);

			RespondEmailCommand = ReactiveCommand.Create(canExecuteHandler).DisposeWith(this);
			RespondEmailCommand.SubscribeSafe(HandleRespondEmail, exceptionLogger).DisposeWith(this);

			// Runs synchronously and empties the requested version and attachment list in place.
			ClearVersions = ReactiveCommandHelper.CreateSyncCommand(_ => VersionsAndAttachmentForRequestedInformation.Clear()).DisposeWith(this);
            
            ContextMenuOpened = ReactiveCommand.Create().DisposeWith(this);
            ContextMenuOpened.SubscribeSafe(ContextMenuOpenedHandler, exceptionLogger).DisposeWith(this);
            ContextMenuClosed = ReactiveCommand.Create();
            ContextMenuClosed.SubscribeSafe(ContextMenuClosedHandler, exceptionLogger).DisposeWith(this);
			
			ContextMenuVersionClick = ReactiveCommandHelper.CreateSyncCommand(HandleContextMenuVersionClick)
                .DisposeWith(this);
            OpenDetailVersionsDialog = ReactiveCommand.Create();
            OpenDetailVersionsDialog.SubscribeSafe(OpenVersionsDetailDialogHandler, exceptionLogger).DisposeWith(this);

            LoadVersionsToContextMenu = ReactiveCommand.Create().DisposeWith(this);
            // A fetch happens only when the selected item has no versions or attachments counted
            // yet, so an item whose list is already loaded is not fetched again.
            // HasSelectedItemVersionsBeingLoaded is set before the request starts.
            LoadVersionsToContextMenu
                .Where(x => SelectedItem.CurrentVersionsAndAttachmentsCount == 0)
                .Do(x => HasSelectedItemVersionsBeingLoaded = true)
                .Select(_ =>
                {
                    return Observable
                        .FromAsync(() =>
                        {
                            // GetVersionsList runs on the thread pool via Task.Run. SelectedItem
                            // is read when the task starts, not when the command fired.
                            return System.Threading.Tasks.Task.Run(() => ndFileExplorerAdapter.GetVersionsList(SelectedItem.Model.Id));
                        })
                        .Catch<OperationResult<NdVersionList>, Exception>(ex =>
                        {
                            // Any exception becomes a failed result carrying the exception message
                            // and status 500. The stream therefore never terminates with an error,
                            // and later executions still work.
                            return Observable.Return(new OperationResult(ex.Message, Rest.Contracts.Enums.OperationStatus.Failed, (int)HttpStatusCode.InternalServerError).ToEmptyResult<NdVersionList>());
                        }).Select(operationResult =>
                        {
                            // The exception slot is always null here, because failures were
                            // already folded into the operation result above.
                            return Tuple.Create(operationResult, (Exception)null);
                        });
                })
                .Switch()
                .SubscribeUISafe(HandleLoadVersionResult, exceptionLogger)
                .DisposeWith(this);

            GetLink = ReactiveCommand.Create().DisposeWith(this);
            GetLink.SubscribeUISafe(HandleGetLink, exceptionLogger).DisposeWith(this);

            CopyID = ReactiveCommand.Create().DisposeWith(this);
            CopyID.SubscribeUISafe(HandleCopyID, exceptionLogger).DisposeWith(this);

            EmailCopy = ReactiveCommand.Create().DisposeWith(this);
            EmailCopy.SubscribeSafe(HandleEmailCopy, exceptionLogger).DisposeWith(this);

            EmailCopyAndLink = ReactiveCommand.Create().DisposeWith(this);
            EmailCopyAndLink.SubscribeSafe(HandleEmailCopyAndLink, exceptionLogger).DisposeWith(this);

            SecuredLink = ReactiveCommand.Create().DisposeWith(this);
            SecuredLink.SubscribeUISafe(HandleSecuredLink, exceptionLogger).DisposeWith(this);

            EmailLink = ReactiveCommand.Create().DisposeWith(this);
            EmailLink.SubscribeSafe(HandleEmailLink, exceptionLogger).DisposeWith(this);

            ShowEditProfileDialogDialogCommand = ReactiveCommand.Create().DisposeWith(this);
            ShowEditProfileDialogDialogCommand.SubscribeUISafe(HandleShowEditProfileDialogDialog, exceptionLogger).DisposeWith(this);

            ShowModifyAccess = ReactiveCommand.Create().DisposeWith(this);
            // ShowChildDataOwnerCollectAccessDialog returns an observable. Switch forwards results
            // only from the most recently opened dialog to HandleModifyAccessDialogResult.
            ShowModifyAccess.Select(_ =>
            {
                return ShowChildDataOwnerCollectAccessDialog();
            }).Switch().SubscribeUISafe(HandleModifyAccessDialogResult, this.exceptionLogger).DisposeWith(this);

            LockDocumentCommand = ReactiveCommand.Create().DisposeWith(this);
            LockDocumentCommand.SubscribeUISafe(HandleLockDocumentAsync, this.exceptionLogger);
            
            UnlockDocumentCommand = ReactiveCommand.Create().DisposeWith(this);
            UnlockDocumentCommand.SubscribeUISafe(HandleUnlockDocumentAsync, this.exceptionLogger);
            
            // These four commands get no subscriber in this constructor; they serve as signals for
            // other code to execute or observe.
            SelectedDocumentProfileAttributesChanged = ReactiveCommand.Create().DisposeWith(this);
			SelectedDocumentLockedStatusChanged = ReactiveCommand.Create().DisposeWith(this);
			ContainerRenamedCommand = ReactiveCommand.Create().DisposeWith(this);
            VersionsChanged = ReactiveCommand.Create().DisposeWith(this);

            // This tracks whichever collection SelectedItems currently refers to. When the
            // property is assigned a new collection, Switch drops the old collection's change
            // notifications and follows the new one.
            var selectedItemsCollectionChanged = this.WhenAnyValue(x => x.SelectedItems)
                .Select(x => x.CollectionChangedObservable())
                .Switch();

            // Any of these five sources marks the selection context as changed: a new
            // SelectedItem, a new SelectedItems collection, a change inside that collection, the
            // context menu opening, or the versions detail dialog opening.
            var selectionContextObserver = Observable.Merge<object>(
                this.ObservableForProperty(vm => vm.SelectedItem),
                ContextMenuOpened,
                OpenDetailVersionsDialog,
                this.ObservableForProperty(vm => vm.SelectedItems),
                selectedItemsCollectionChanged);

            // ObservableForProperty skips the initial value, so this chain is idle until
            // CheckedVersionsAndAttachmentsForSelectedItem first changes. Each change restarts the
            // inner subscription. From then on, every selection-context signal clears
            // VersionsAndAttachmentForRequestedInformation before HandleSelectionContextChanges
            // runs.
            this.ObservableForProperty(vm => vm.CheckedVersionsAndAttachmentsForSelectedItem)
                .Select(changedAction =>
                {
                    return selectionContextObserver
                        .Select(_ => default(object))
                        .Do(_ => VersionsAndAttachmentForRequestedInformation.Clear());
                })
                .Switch()
                .SubscribeUISafe(HandleSelectionContextChanges, exceptionLogger)
                .DisposeWith(this);

            // Only transitions of SelectedItem to null reach
            // HandleResetSelectedItemOrSelectedItems; assigning a non-null item does not trigger
            // it.
            this.ObservableForProperty(vm => vm.SelectedItem)
                .Where(changedAction => changedAction.Value == null)
                .SubscribeUISafe(HandleResetSelectedItemOrSelectedItems, exceptionLogger)
                .DisposeWith(this);

            // Both configuration methods receive the same collection-change stream, so
            // context-menu and renaming logic react to the same SelectedItems changes.
            ConfigureContextMenuObservers(selectedItemsCollectionChanged);
            ConfigureItemRenamingObservers(selectedItemsCollectionChanged);
            ConfigureLoadContentObservers();

            // These defaults are assigned last, after every command and observer has been set up.
            ShowOpenContextMenuItem = true;
            ShouldConfirmSelfCheckedOut = true;
        }
    }
}
