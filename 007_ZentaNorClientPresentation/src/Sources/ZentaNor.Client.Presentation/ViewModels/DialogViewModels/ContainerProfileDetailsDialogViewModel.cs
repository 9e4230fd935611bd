/*
 * Loads a storage item's details, the user's permission, its cabinet and its profile attributes on
 * a background thread, shows them for editing, and writes the edited name and attributes back to
 * the server. Initialize starts the load, and SetDialogData then builds the attribute view models
 * on the UI thread and applies the workspace and read-only rules. SaveContainerInfoCommand
 * validates first, then saves off the UI thread, and either shows an error or closes the dialog
 * with true. IsDialogBusy is the shared state that ties this together: it gates the save command,
 * and while it is true a window close is cancelled and deferred until the work ends.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ObservableExtensions = ZentaNor.Client.Presentation.Tools.ObservableExtensions;


namespace ZentaNor.Client.Presentation.ViewModels
{
    public class ContainerProfileDetailsDialogViewModel : DialogReactiveObject, IProfileTemplatesAwareViewModel
    {
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly ICabinetManagementAdapter cabinetManagementAdapter;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IMessageProvider messageProvider;
        private readonly INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter;
        private readonly ViewModelFactory viewModelFactory;

        private bool showSavingError;
        private string savingError;
        private string cabinetId;
        private ProfileAttributesReactiveList profileAttributes;
        private NdProfileTemplate selectedProfileTemplate;
        private IDisposable userErrorHandler;
        /// <summary>
        /// Set when loading failed. It turns the save command into a close that returns false, and
        /// it is also part of the command's can-execute condition.
        /// </summary>
        private bool containerInfoLoadedWithError;
        private bool isDialogBusy;
        private bool isInfoReadOnly;
        private bool showProfileAttributes;
        /// <summary>
        /// Filled by ViewLoaded from the group adapter and read by SetDialogData. If the load
        /// finishes before ViewLoaded has run, the default false is used and no groups are
        /// requested.
        /// </summary>
        private bool showGroupedAttributes;
        private bool areProfileTemplatesEnabled;
        private bool areProfileAttributesLoading;
        private bool isRenamingAllowed;
        /// <summary>
        /// Set only by OnViewClosing when the user tries to close while work is running. Once
        /// IsDialogBusy clears, the dialog closes itself.
        /// </summary>
        private bool autoCloseAfterExecution;
        /// <summary>
        /// Attribute models taken from the loaded metadata and used by UpdateRecentProfileTemplate
        /// to build a template on save. The field stays null until a load succeeds.
        /// </summary>
        private List<ProfileAttribute> containerProfileAttributes;

        public ProfileAttributesReactiveList ProfileAttributes => profileAttributes;

        public bool ShowProfileAttributes
        {
            get => showProfileAttributes;
            private set => this.RaiseAndSetIfChanged(ref showProfileAttributes, value);
        }

        public ContainerProfileDetailsDialogViewModel(IExceptionLogger exceptionLogger,
                                                      IMessageProvider messageProvider,
                                                      INdFileExplorerAdapter ndFileExplorerAdapter,
                                                      ViewModelFactory viewModelFactory,
                                                      ICabinetManagementAdapter cabinetManagementAdapter,
                                                      IEchoingServiceAdapter echoingServiceAdapter,
                                                      INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter,
                                                      NameEditorViewModel containerNameEditorViewModel)
        {
            this.exceptionLogger = exceptionLogger;
            this.messageProvider = messageProvider;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.viewModelFactory = viewModelFactory;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.ndProfileAttributesGroupAdapter = ndProfileAttributesGroupAdapter;
            this.cabinetManagementAdapter = cabinetManagementAdapter;
            ShowProfileAttributes = false;
            ContainerNameEditorViewModel = containerNameEditorViewModel;
            // Renaming starts enabled. DisableIfReadOnly later replaces this with the user's edit
            // permission.
            ContainerNameEditorViewModel.IsRenamingEnabled = true;

            this.InitializeSelectedProfileTemplateSubscription();
            // Save can execute only while no load or save is running and the load did not fail.
            SaveContainerInfoCommand = ReactiveCommand.Create(this.WhenAny(x => x.IsDialogBusy, x => x.containerInfoLoadedWithError,
                                                                           (isBusy, isLoadedWithError) => !isBusy.Value && !isLoadedWithError.Value))
                                                      .DisposeWith(this);

            // This is the save path for a successful load: clear any earlier error, validate, mark
            // busy and run the save off the UI thread. If validation fails, the chain stops before
            // IsDialogBusy is set. Switch drops the result of a save that is still running when a
            // newer one starts, so only the latest string reaches the handler.
            SaveContainerInfoCommand.Where(_ => !ContainerInfoLoadedWithError)
                                    .Do(_ => ShowSavingError = false)
                                    .Select(_ => ValidateContainerInfo())
                                    .Where(isValid => isValid)
                                    .Do(_ => IsDialogBusy = true)
                                    .Select(_ => SaveContainerInfo())
                                    .Switch()
                                    .SubscribeUISafe(executionError =>
                                                {
                                                    IsDialogBusy = false;
                                                    // SaveContainerInfo yields an empty string on
                                                    // success, or for a read-only item, and a message on
                                                    // failure.
                                                    if (!string.IsNullOrWhiteSpace(executionError))
                                                    {
                                                        SavingError = executionError;
                                                        ShowSavingError = true;
                                                    }
                                                    else
                                                    {
                                                        // ContainerInfo gets the edited name only after the
                                                        // server accepted the change, so it holds the new
                                                        // name when the dialog closes with true.
                                                        ContainerInfo.Name = containerNameEditorViewModel.Name;
                                                        CloseDialogCommand?.Execute(true);
                                                    }

                                                }, exceptionLogger)
                                    .DisposeWith(this);

            // After a failed load, the same command acts as a close button and returns false.
            SaveContainerInfoCommand.Where(_ => ContainerInfoLoadedWithError)
                                    .SubscribeUISafe(executionError =>
                                                {
                                                    CloseDialogCommand?.Execute(false);
                                                }, exceptionLogger)
                                    .DisposeWith(this);

            // On unload, the user error handler is released and the visual parameters are stored
            // under this type's name, the same key InitializeVisualparameters reads.
            ViewUnloaded = ReactiveCommand.Create().DisposeWith(this);
            ViewUnloaded.SubscribeSafe(_ =>
                                       {
                                           userErrorHandler?.Dispose();
                                           ndFileExplorerAdapter.SaveDialogViewProperties(GetType().Name, DialogVisualParameters);
                                       }, exceptionLogger)
                                       .DisposeWith(this);

            WindowClosing = ReactiveCommand.Create();

            // Runs on the immediate scheduler, so OnViewClosing sets Cancel synchronously while
            // the closing event is still being raised. A deferred run would come too late to stop
            // the close.
            WindowClosing = ReactiveCommand
                            .Create(null, ImmediateScheduler.Instance)
                            .OnExecuteCompleted(cancelEventArgs => OnViewClosing((CancelEventArgs)cancelEventArgs)); 

            // After the view loads, records whether attribute groups are configured. SetDialogData
            // reads this value later.
            ViewLoaded = ReactiveCommand.Create().OnExecuteCompleted(_ => showGroupedAttributes = ndProfileAttributesGroupAdapter.IsProfileGroupsConfigured())
                                        .DisposeWith(this);

            // The template view model is owned and disposed with this one. Its selection is
            // mirrored into SelectedProfileTemplate on the UI thread.
            ProfileTemplateViewModel = new ProfileTemplatesViewModel(cabinetManagementAdapter, exceptionLogger, null);
            ProfileTemplateViewModel.ObservableForProperty(vm => vm.SelectedProfileTemplate)
                                    .SubscribeUISafe(template => SelectedProfileTemplate = template.Value, exceptionLogger)
                                    .DisposeWith(this);
            ProfileTemplateViewModel.DisposeWith(this);

            // Emits each time IsDialogBusy turns false, plus once at start when it is still false
            // and nothing happens. For example, if the user closes during a load, OnViewClosing
            // cancels the close and sets the flag; the load then ends, busy goes false and the
            // dialog closes with true.
            this.WhenAnyValue(vm => vm.IsDialogBusy)
                .Where(isBusy => !isBusy)
                .SubscribeUISafe(_ =>
                {
                    // close the dialog automatically after execution
                    if (autoCloseAfterExecution && !ShowSavingError)
                    {
                        CloseDialogCommand?.Execute(true);
                    }
                }, exceptionLogger);
            
            // Restores the stored visual parameters in the constructor, so DialogVisualParameters
            // already has a value when construction returns.
            InitializeVisualparameters();
        }

        /// <summary>
        /// Call this after construction to start the work. It stores the item, registers the error
        /// handler and loads on a background thread. Renaming is allowed only for workspaces and
        /// documents. IsDialogBusy turns true on the background thread, and SetDialogData, running
        /// on the UI thread, clears it on both success and failure.
        /// </summary>
        public void Initialize(StorageItemInfo containerInfo)
        {
            ContainerInfo = containerInfo;
            IsRenamingAllowed = containerInfo.ItemType == StorageItemType.Workspace ||
                                containerInfo.ItemType == StorageItemType.Document;
            RegisterUserErrorHandler();
            Observable.Start(() =>
                       {
                           IsDialogBusy = true;
                           return LoadContainerInformation(containerInfo);
                       }).SubscribeUISafe(result => { SetDialogData(result); }, exceptionLogger);      
        }

        public bool IsBunchLoad { get; set; }

        public ProfileTemplatesViewModel ProfileTemplateViewModel { get; private set; }

        public bool AreProfileAttributesLoading
        {
            get => areProfileAttributesLoading;
            set => this.RaiseAndSetIfChanged(ref areProfileAttributesLoading, value);
        }

        public bool AreProfileTemplatesEnabled
        {
            get => areProfileTemplatesEnabled;
            set => this.RaiseAndSetIfChanged(ref areProfileTemplatesEnabled, value);
        }

        public NdProfileTemplate SelectedProfileTemplate
        {
            get => selectedProfileTemplate;
            set => this.RaiseAndSetIfChanged(ref selectedProfileTemplate, value);
        }

        public DialogVisualParameters DialogVisualParameters { get; set; }
        
        /// <summary>
        /// Only the list is used. It replaces the current attributes and raises the change for
        /// ProfileAttributes, which has no setter.
        /// </summary>
        public void SetProfileAttributes(ProfileAttributesReactiveList attributesList, string cabinetId, bool isDocumentAdministrator, bool isNewDocument)
        {
            profileAttributes = attributesList;
            this.RaisePropertyChanged(model => model.ProfileAttributes);
        }

        private void RegisterUserErrorHandler()
        {
            if (userErrorHandler == null)
            {
                // While registered, every UserError is answered with CancelOperation. The null
                // check keeps a second Initialize from registering another handler, and
                // ViewUnloaded disposes the one kept here.
                userErrorHandler = UserError.RegisterHandler(_ => Observable.Return(RecoveryOptionResult.CancelOperation));
            }
        }

        private void UpdateRecentProfileTemplate()
        {
            try
            {
                // Builds a template from the held attribute models and saves it for this cabinet
                // under the shared recent-template name. Failures are logged and swallowed, so
                // they never stop the save that follows.
                var recentProfileTemplate = ProfileAttributesHelper.CreateProfileTemplateFromAttributes(containerProfileAttributes);
                recentProfileTemplate.Name = ZentaNor.Client.Common.Properties.Resources.RecentProfileTemplateName;
                echoingServiceAdapter.SaveRecentProfileTemplate(recentProfileTemplate, cabinetId);
            }
            catch (Exception exception)
            {
                exceptionLogger.Log(exception);
            }
        }

        private IObservable<string> SaveContainerInfo()
        {
            return Observable.Start(() =>
                                    {
                                        try
                                        {
                                            // A read-only item skips the server call and counts as
                                            // success, so the dialog closes with true and nothing
                                            // is written.
                                            if (IsInfoReadOnly)
                                            {
                                                return string.Empty;
                                            }

                                            UpdateRecentProfileTemplate();

                                            // Only enabled attributes, plus those disabled as
                                            // determined, are sent. The name is sent only when
                                            // renaming is allowed, and null otherwise. A false
                                            // IsSuccessful maps to the failure message.
                                            return echoingServiceAdapter.SetContainerInfo(ContainerInfo,
                                                                                          ProfileAttributes.Where(i => i.IsEnabled || i.IsDisabeledAsDetermined)
                                                                                                           .Select(i => i.Model)
                                                                                                           .ToList(),
                                                                                          IsRenamingAllowed ? ContainerNameEditorViewModel.Name : null).IsSuccessful
                                                       ? string.Empty
                                                       : Resources.FailedToUpdateContainerInfo;
                                        }
                                        catch (Exception exception)
                                        {
                                            // Exceptions become the same failure message, so the
                                            // pipeline always receives a string.
                                            Logger.Log(exception);
                                            return Resources.FailedToUpdateContainerInfo;
                                        }
                                    });
        }

        private void InitializeVisualparameters()
        {
            var visualParameters = ndFileExplorerAdapter.LoadDialogViewProperties(GetType().Name);
            // Falls back to the info-dialog default when nothing has been stored for this type.
            DialogVisualParameters = visualParameters ?? DialogVisualParameters.InfoDialogDefault;
        }

        private bool ValidateContainerInfo()
        {
            // The && short-circuits. When the name is invalid, ValidateProfile does not run and
            // the attribute errors stay hidden.
            var isValid = ContainerNameEditorViewModel.ValidateName() && ValidateProfile();
            if (!isValid)
            {
                // A valid name here means the attributes failed, so focus goes to the name editor
                // in edit mode. An invalid name falls through to focusing the first invalid
                // attribute.
                if (ContainerNameEditorViewModel.IsNameValid)
                {
                    // if the profile attributes are not valid - put the name editor control in the edit mode
                    ContainerNameEditorViewModel.IsNameInEditMode = true;
                    ContainerNameEditorViewModel.ForceSetFocusToNameEditor();
                    return isValid;
                }

                ProfileAttributesHelper.SetFocusToFirstInvalidProfile(ProfileAttributes);
            }

            return isValid;
        }

        private bool ValidateProfile()
        {
            // make validation errors visible for particular attributes
            ProfileAttributes.NullCheck(attributes =>
                                        {
                                            foreach (var profileAttributeViewModel in attributes)
                                            {
                                                profileAttributeViewModel.DisplayErrors = true;
                                            }
                                        });
            // An empty attribute list counts as valid, because All returns true when there are no
            // items.
            return ProfileAttributes.All(i => i.IsValid);
        }

        private ContainerInfoLoadingResult LoadContainerInformation(StorageItemInfo containerInfo)
        {
            NdDocumentInformation containerInfoModel = null;
            ContainerPermission containerPermissionModel = null;
            NdDirectoryMetadata containerMetadataModel = null;
            CabinetInfo cabinetInfoModel = null;

            try
            {
                // Each ToResultOrException throws on a failed call, so the first failure jumps to
                // the catch and the later requests are skipped. The cabinet info and template
                // requests use the cabinet taken from this first result.
                containerInfoModel = echoingServiceAdapter.GetItemInfo(containerInfo.Id, containerInfo.ItemType)
                                                           .ToResultOrException();

                if (containerInfo != null)
                {
                    containerPermissionModel = ndFileExplorerAdapter.GetUserPermission(containerInfo.Id)
                                                                    .ToResultOrException();

                    cabinetInfoModel = cabinetManagementAdapter.GetCabinetInfo(containerInfoModel.OwnerInfo.Cabinet)
                                                               .ToResultOrException();

                    containerMetadataModel = cabinetManagementAdapter.GetProfileAttributes(containerInfo)
                                                                     .ToResultOrException();

                    // Template data for the item's cabinet is loaded here on the background
                    // thread, together with the other requests.
                    ProfileTemplateViewModel.RecentProfileTemplate = echoingServiceAdapter.GetRecentProfileTemplate(containerInfoModel.OwnerInfo.Cabinet);
                    ProfileTemplateViewModel.InitializeProfileTemplates(containerInfoModel.OwnerInfo.Cabinet);
                }
            }
            catch (Exception exception)
            {
                exceptionLogger.Log(exception);
                // A failed load returns a result that carries only the exception, and
                // SetDialogData checks it first.
                return new ContainerInfoLoadingResult
                       {
                           Exception = exception
                       };
            }

            return new ContainerInfoLoadingResult
                   {
                       ContainerInfo = containerInfoModel,
                       ContainerMetadata = containerMetadataModel,
                       ContainerPermission = containerPermissionModel,
                       CabinetInfo = cabinetInfoModel,
                   };
        }

        private void SetDialogData(ContainerInfoLoadingResult containerInfoLoadingResult)
        {
            // On failure, busy is cleared so the window can close and the save command can act as
            // close.
            if (containerInfoLoadingResult.Exception != null)
            {
                ContainerInfoLoadedWithError = true;
                IsDialogBusy = false;
                return;
            }

            cabinetId = containerInfoLoadingResult.CabinetInfo.Id;
            // Name and OriginalName both get the loaded name, so the editor starts with no change.
            ContainerNameEditorViewModel.Name = ContainerNameEditorViewModel.OriginalName = containerInfoLoadingResult.ContainerInfo.DocInfo.Name;

            containerProfileAttributes = containerInfoLoadingResult.ContainerMetadata.ProfileAttributes;
            // A null attribute list yields an empty view model list rather than null, so the code
            // below can enumerate it.
            var attributeViewModels = containerProfileAttributes
                                     .NullCheck(i => i.Select(j => viewModelFactory.CreateProfileAttributeViewModel(j, false, true, true, false)).ToList()) 
                                      ?? new List<ProfileAttributeViewModel>();

            ProfileAttributesHelper.ResolveLinkedAttributes(attributeViewModels);
            // Groups are requested by attribute id only when grouping is configured and at least
            // one attribute exists. Otherwise null is passed.
            var attributesModel = new ProfileAttributesReactiveList(attributeViewModels,
                                                                    showGroupedAttributes &&
                                                                    attributeViewModels.Any()
                                                                        ? ndProfileAttributesGroupAdapter.GetGroups(cabinetId,
                                                                                                                    attributeViewModels.Select(i => i.Model.Id)
                                                                                                                                       .ToList())
                                                                        : null);

            SetProfileAttributes(attributesModel, cabinetId, false, false);

            // These extension calls run after SetProfileAttributes so they act on the new list.
            // Workspace-based attributes are handled by item type and the cabinet's workspace
            // attribute id, and read-only ones by whether the user is a cabinet admin.
            this.DisableWorkspaceBasedProfileAttributes(ContainerInfo.ItemType, containerInfoLoadingResult.CabinetInfo.WorkspaceAttributeId);
            this.DisableReadOnlyAttributes(containerInfoLoadingResult.CabinetInfo?.IsUserCabinetAdmin ?? false);


            // required attributes are displayed but they are not required any more
            foreach (var attributeViewModel in profileAttributes)
            {
                attributeViewModel.Model.Definition.IsRequired = false;
                attributeViewModel.Model.Definition.PromptIfEmpty = false;
            }

            // The attribute and template sections are shown only when at least one attribute
            // exists.
            ProfileTemplateViewModel.ShowProfileTemplates = ShowProfileAttributes = profileAttributes.Any();
            // Runs last, so the permission-based disabling is applied after the earlier rules and
            // before busy is cleared.
            DisableIfReadOnly(containerInfoLoadingResult.ContainerPermission);
            IsDialogBusy = false;
        }

        private void DisableIfReadOnly(ContainerPermission containerPermission)
        {
            // Without edit permission, renaming is turned off and every attribute is disabled with
            // the read-only tooltip. SaveContainerInfo then skips the server call.
            IsInfoReadOnly = !containerPermission.Edit;
            ContainerNameEditorViewModel.IsRenamingEnabled = containerPermission.Edit;

            if (IsInfoReadOnly)
            {
                foreach (var profileAttributeViewModel in ProfileAttributes)
                {
                    profileAttributeViewModel.DisableProfileAttribute(Properties.Resources.ContainerProfileDetailsReadOnlyToolTip, false, false);
                }
            }
        }

        private void OnViewClosing(CancelEventArgs args)
        {
            // A close during a load or save is cancelled and remembered. The IsDialogBusy
            // subscription closes the dialog once the work ends.
            if (IsDialogBusy)
            {
                autoCloseAfterExecution = true;
                args.Cancel = true;
            }
        }

        public bool ShowSavingError
        {
            get => showSavingError;
            set => this.RaiseAndSetIfChanged(ref showSavingError, value);
        }

        public string SavingError
        {
            get => savingError;
            set => this.RaiseAndSetIfChanged(ref savingError, value);
        }

        public bool IsDialogBusy
        {
            get => isDialogBusy;
            set => this.RaiseAndSetIfChanged(ref isDialogBusy, value);
        }
        
        public bool ContainerInfoLoadedWithError
        {
            get => containerInfoLoadedWithError;
            set => this.RaiseAndSetIfChanged(ref containerInfoLoadedWithError, value);
        }

        public bool IsInfoReadOnly
        {
            get => isInfoReadOnly;
            private set => this.RaiseAndSetIfChanged(ref isInfoReadOnly, value);
        }

        public bool IsRenamingAllowed
        {
            get => isRenamingAllowed;
            set => this.RaiseAndSetIfChanged(ref isRenamingAllowed, value);
        }

        public NameEditorViewModel ContainerNameEditorViewModel { get; private set; }
        public StorageItemInfo ContainerInfo { get; private set; }
        
        public IExceptionLogger Logger => exceptionLogger;
        public IMessageProvider MessageProvider => messageProvider;

        public IReactiveCommand<object> SaveContainerInfoCommand { get; set; }

        public IReactiveCommand<object> ViewLoaded { get; private set; }
        public IReactiveCommand<object> ViewUnloaded { get; private set; }
        public IReactiveCommand<object> WindowClosing { get; private set; }

        /// <summary>
        /// Carries either the four loaded models or an exception from the background load to
        /// SetDialogData.
        /// </summary>
        private class ContainerInfoLoadingResult
        {
            public NdDocumentInformation ContainerInfo { get; set; }
            public ContainerPermission ContainerPermission { get; set; }
            public NdDirectoryMetadata ContainerMetadata { get; set; }
            public CabinetInfo CabinetInfo { get; set; }
            public Exception Exception { get; set; }
        }
    }
}
