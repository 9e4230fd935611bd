/*
 * Builds the commands behind a container's context menu: opening or copying its link, copying its
 * id, emailing a link, editing its profile, renaming it and changing its access rights. The
 * constructor wires every command once, but each command reads the current container only when it
 * runs. So InitializeContainerData must supply a container before any command fires, and
 * InitializeDependencies must supply the name view model before the profile or rename commands
 * run. InitializeContainerData also sets which menu items are visible, based on the item type. The
 * modify-access command is a chain of observables: it fetches the cabinet in the background, shows
 * the dialog and then saves the permissions.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.COM;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;
using System;
using System.Reactive.Linq;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class ContainerContextMenuViewModel : ViewModelReactiveObject
    {
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly ICabinetManagementAdapter cabinetManagementAdapter;
        private readonly IProcessesHelper processHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IDialogFactory dialogFactory;
        private readonly IModifyAccessHelper modifyAccessHelper;
        private readonly IMessageProvider messageProvider;
        private readonly ViewModelFactory viewModelFactory;

        /// <summary>
        /// Set only by InitializeContainerData; every command body dereferences it when executed,
        /// so it must be assigned before a command runs.
        /// </summary>
        private StorageItemInfo containerInfo;

        private bool isProfileDetailsMenuItemVisible;
        private bool isRenameMenuItemVisible;
        private bool isModifyAccessMenuItemVisible;

        public ContainerContextMenuViewModel(
            INdFileExplorerAdapter ndFileExplorerAdapter,
            IEchoingServiceAdapter echoingServiceAdapter,
            ICabinetManagementAdapter cabinetManagementAdapter,
            IProcessesHelper processHelper,
            IExceptionLogger exceptionLogger,
            IDialogFactory dialogFactory,
            IModifyAccessHelper modifyAccessHelper,
            ViewModelFactory viewModelFactory,
            IMessageProvider messageProvider)
        {
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.cabinetManagementAdapter = cabinetManagementAdapter;
            this.processHelper = processHelper;
            this.exceptionLogger = exceptionLogger;
            this.dialogFactory = dialogFactory;
            this.modifyAccessHelper = modifyAccessHelper;
            this.viewModelFactory = viewModelFactory;
            this.messageProvider = messageProvider;

            // Opens the container link through the process helper; a blank or whitespace link is
            // silently skipped.
            ViewContainerInBrowser = ReactiveCommand.Create().OnExecuteCompletedSafe(_ =>
            {
                string url = ndFileExplorerAdapter.GetContainerLink(containerInfo.Id, containerInfo.ItemType);
                if (!string.IsNullOrWhiteSpace(url))
                {
                    processHelper.StartProcess(url);
                }
            }, exceptionLogger).DisposeWith(this);

            // Exchange, Service and Library items copy their Id, while every other type, for
            // example a Folder, copies its Identifier instead.
            CopyContainerId = ReactiveCommand.Create().OnExecuteCompletedSafe(_ =>
            {
                ndFileExplorerAdapter.CopyContainerIdToClipboard(
                    containerInfo.ItemType == StorageItemType.MicrosoftExchange ||
                    containerInfo.ItemType == StorageItemType.Service ||
                    containerInfo.ItemType == StorageItemType.Library
                        ? containerInfo.Id
                        : containerInfo.Identifier);
            }, exceptionLogger).DisposeWith(this);

            CopyContainerLink = ReactiveCommand.Create().OnExecuteCompletedSafe(_ =>
            {
                ndFileExplorerAdapter.CopyContainerLinkToClipboard(containerInfo.Id, containerInfo.ItemType);
            }, exceptionLogger).DisposeWith(this);

            // Observable.Start runs the email creation on a background scheduler, so the
            // subscriber returns without waiting for the mail to be built.
            EmailContainerLink = ReactiveCommand.Create().DisposeWith(this);
            EmailContainerLink.SubscribeSafe(_ =>
            {
                Observable.Start(() =>
                {
                    echoingServiceAdapter.CreateEmailWithDocumentsLinks(new System.Collections.Generic.List<DocumentLinkInfo>
                    {
                        new DocumentLinkInfo
                        {
                            // Extension falls back to a value derived from the item type when the
                            // container's own extension is blank.
                            Id = containerInfo.Id,
                            Identifier = containerInfo.Identifier,
                            Name = containerInfo.Name,
                            Extension = !string.IsNullOrWhiteSpace(containerInfo.Extension)
                                ? containerInfo.Extension
                                : StorageItemInfo.TranslateExtensionFromItemType(containerInfo.ItemType)
                        }
                    });
                });
            }, exceptionLogger).DisposeWith(this);

            ShowContainerEditProfileDialog = ReactiveCommand.Create().DisposeWith(this);
            // Handled on the UI path because it opens a dialog; ContainerNameViewModel must
            // already be set through InitializeDependencies.
            ShowContainerEditProfileDialog.SubscribeUISafe(_ =>
            {
                var profileDetaailsViewModel = viewModelFactory.CreateContainerProfileDetailsDialogViewModel(containerInfo);
                dialogFactory.ShowDialog<ContainerProfileDetailsDialog>(profileDetaailsViewModel);

                // If the dialog changed the name, the name view model is updated and
                // RenamingFinishedCommand is run, so the rest of the app sees the change as a
                // finished rename.
                if (!string.Equals(
                    ContainerNameViewModel.OriginalName,
                    profileDetaailsViewModel.ContainerInfo.Name))
                {
                    ContainerNameViewModel.UpdateOriginalName(profileDetaailsViewModel.ContainerInfo.Name);
                    ContainerNameViewModel.RenamingFinishedCommand?.Execute(ContainerNameViewModel);
                }
            }, this.exceptionLogger).DisposeWith(this);

            StartContainerRenaming = ReactiveCommand.Create().DisposeWith(this);
            StartContainerRenaming.SubscribeSafe(_ =>
            {
                // Switches the name view model into inline edit mode; it needs
                // InitializeDependencies to have run first.
                ContainerNameViewModel.GoToEditMode();
            }, exceptionLogger).DisposeWith(this);

            ShowContainerModifyAccessDialog = ReactiveCommand.Create().DisposeWith(this);
            // Each execution fetches the cabinet on a background thread, and Switch drops the
            // result of an earlier run if the command fires again before it finishes.
            ShowContainerModifyAccessDialog
                .Select(_ =>
                    Observable.Start(() =>
                        ndFileExplorerAdapter.GetItemCabinet(containerInfo)))
                .Switch()
                .Select(cabinetInfoOperation =>
                {
                    // With no cabinet result, an error is shown only for a data integrity
                    // violation; other failed statuses end quietly.
                    if (!cabinetInfoOperation.HasResult)
                    {
                        if (cabinetInfoOperation.Status == Rest.Contracts.Enums.OperationStatus.DataIntegrityViolation)
                        {
                            messageProvider.ShowError(Resources.ContainerIsNotAvailable);
                        }
                        // Returning a null object sequence gives both branches the common type
                        // IObservable<object>. That is why the later steps read members through
                        // dynamic; the Where filter drops this null.
                        return Observable.Return(null as object);
                    }

                    // Permissions are fetched at this point, on whichever thread delivered the
                    // cabinet result.
                    var permissions = echoingServiceAdapter.GetItemPermissions(containerInfo);

                    // When the permissions call has no result, the dialog receives a null
                    // template.
                    var lowLevelSecurityTemplate = permissions.HasResult
                    ? new Rest.Client.DTO.NdSecurityTemplate
                    {
                        Permissions = permissions.Result
                    }
                    : null;

                    // The dialog's result is paired with the cabinet id, because the later
                    // subscriber needs both to save the changes.
                    return modifyAccessHelper.ShowModifyAccessDialog(
                        cabinetInfoOperation.Result.Id,
                        containerInfo,
                        lowLevelSecurityTemplate)
                    .Select(result => new
                    {
                        cabinetId = cabinetInfoOperation.Result.Id,
                        dialogViewModel = result
                    });
                })
                .Switch()
                .Where(result =>
                {
                    // A null item makes item?.cabinetId null, so the filter drops it; results with
                    // a blank cabinet id or a null dialog view model are also dropped.
                    dynamic item = result;
                    return !string.IsNullOrWhiteSpace(item?.cabinetId) && item?.dialogViewModel != null;
                })
                .SubscribeUISafe(result =>
                {
                    dynamic item = result;
                    // Runs on the UI path and saves the permissions chosen in the dialog for this
                    // container within the cabinet.
                    modifyAccessHelper.UpdateContainerPermissions(
                        item.cabinetId,
                        containerInfo.Id,
                        item.dialogViewModel);
                }, exceptionLogger)
                .DisposeWith(this);
        }

        /// <summary>
        /// Must be called before any command executes. For example, ExchangeFolder shows profile
        /// details and modify access but not rename, while Library hides all three items.
        /// </summary>
        public void InitializeContainerData(StorageItemInfo containerInfo)
        {
            this.containerInfo = containerInfo;
            IsProfileDetailsMenuItemVisible = containerInfo.ItemType == StorageItemType.Folder ||
                                              containerInfo.ItemType == StorageItemType.SavedSearch ||
                                              containerInfo.ItemType == StorageItemType.ExchangeFolder;
            IsRenameMenuItemVisible = containerInfo.ItemType == StorageItemType.Folder ||
                                      containerInfo.ItemType == StorageItemType.SavedSearch;
            // Hidden for exactly the three types whose Id, not Identifier, is copied by
            // CopyContainerId.
            IsModifyAccessMenuItemVisible = containerInfo.ItemType != StorageItemType.MicrosoftExchange &&
                                            containerInfo.ItemType != StorageItemType.Service &&
                                            containerInfo.ItemType != StorageItemType.Library;
        }

        /// <summary>
        /// Supplies the name view model used by the edit-profile and rename commands; until then
        /// those commands would dereference null.
        /// </summary>
        public void InitializeDependencies(ContainerNameViewModel containerNameViewModel)
        {
            ContainerNameViewModel = containerNameViewModel;
        }

        public bool IsProfileDetailsMenuItemVisible
        {
            get { return isProfileDetailsMenuItemVisible; }
            // RaiseAndSetIfChanged raises a property change only when the new value differs from
            // the stored one.
            set { this.RaiseAndSetIfChanged(ref isProfileDetailsMenuItemVisible, value); }
        }

        public bool IsRenameMenuItemVisible
        {
            get { return isRenameMenuItemVisible; }
            set { this.RaiseAndSetIfChanged(ref isRenameMenuItemVisible, value); }
        }

        public bool IsModifyAccessMenuItemVisible
        {
            get { return isModifyAccessMenuItemVisible; }
            set { this.RaiseAndSetIfChanged(ref isModifyAccessMenuItemVisible, value); }
        }

        /// <summary>
        /// Publicly settable, so it can also be replaced outside InitializeDependencies; the
        /// commands read whichever instance is current when they run.
        /// </summary>
        public ContainerNameViewModel ContainerNameViewModel { get; set; }

        /// <summary>
        /// All seven commands are created once in the constructor and tied to this instance's
        /// lifetime through DisposeWith.
        /// </summary>
        public IReactiveCommand<object> ViewContainerInBrowser { get; private set; }
        public IReactiveCommand<object> CopyContainerId { get; private set; }
        public IReactiveCommand<object> CopyContainerLink { get; private set; }
        public IReactiveCommand<object> EmailContainerLink { get; private set; }
        public IReactiveCommand<object> ShowContainerEditProfileDialog { get; private set; }
        public IReactiveCommand<object> StartContainerRenaming { get; private set; }
        public IReactiveCommand<object> ShowContainerModifyAccessDialog { get; private set; }
    }
}
