/*
 * Base view model for save dialogs: the constructor wires reactive subscriptions that keep the
 * dialog in step with the profile and security template child view models, the navigation tree's
 * populated directory and the current Model. SetMetadata, GetCabinetMetadata and LoadTemplates
 * fill the Model with cabinet data and apply retained, predefined or default profile templates. A
 * save runs OnSave, which may first resolve typed lookup values and wait for
 * AreProfileAttributesLoading to fall back to false, then ValidateAndExecute, then
 * OnSuccessfulValidation, which executes SaveSelected. Closing is tied to
 * DialogSavingProcessState: a close requested while a save is under way is cancelled and marked
 * StillBusy, and FinishDialogSavingProcess closes the dialog afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Extensions;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Extensions;
using ReactiveUI;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;
using RetainProfileAttributeMode = ZentaNor.Client.Common.Contracts.Infrastructure.RetainProfileAttributeMode;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// Subclasses supply OnViewLoaded and ValidateBeforeSave, and must assign SaveSelected and
    /// CloseDialogCommand before a save or a deferred close can run.
    /// </summary>
    public abstract class SaveDialogViewModelBase<TModelObserver, TModel> :
        ValidatedViewModelBase<TModelObserver>, IDialogViewModel, IProfileTemplatesAwareViewModel
        where TModelObserver : SaveModelBaseObserver<TModel> where TModel : SaveModelBase
    {
        private readonly ICabinetManagementAdapter cabinetManagementAdapter;
        private readonly ViewModelFactory viewModelFactory;

        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;

        private readonly INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter;

        private readonly ISaveAsDialogVisualSettings saveAsDialogVisualSettings;

        private ICommand closeDialogCommand;

        private IReactiveCommand<object> saveCommand;
        private IReactiveCommand<object> openCommand;

        private IReactiveCommand saveSelected;

        /// <summary>
        /// Mirrors the child template view models' selections, so the dialog can react to them
        /// through its own property notifications.
        /// </summary>
        private NdSecurityTemplate selectedSecurityTemplate;
        private NdProfileTemplate selectedProfileTemplate;

        private bool showProfileAttributes;
        private bool showSecurityTemplates;

        private ProfileAttributesReactiveList profileAttributes;
        private bool isLoading;
        protected readonly IEchoingServiceAdapter echoingServiceAdapter;
        private bool areProfileTemplatesEnabled;
        /// <summary>
        /// Set by OnSave when lookup values must be resolved first, and cleared by the
        /// AreProfileAttributesLoading subscription just before it resumes validation.
        /// </summary>
        private bool isPreSaveLoad;

        private bool areProfileAttributesLoading;
        protected IPromptIfEmptyHelper promptIfEmptyHelper;

        private bool areProfileAttributesEditable;

        protected SaveDialogViewModelBase(
            ICabinetManagementAdapter cabinetManagementAdapter,
            IExceptionLogger exceptionLogger,
            ViewModelFactory viewModelFactory,
            NavigationTreeViewModel navigationTreeViewModel,
            IEchoingServiceAdapter echoingServiceAdapter,
            IMessageProvider messageProvider,
            INdFileExplorerAdapter ndFileExplorerAdapter,
            INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter,
            ProfileTemplatesViewModel profileTemplatesViewModel,
            SecurityTemplatesViewModel securityTemplatesViewModel,
            IPromptIfEmptyHelper promptIfEmptyHelper,
            ISaveAsDialogVisualSettings saveAsDialogVisualSettings)
        {
            this.viewModelFactory = viewModelFactory;
            this.cabinetManagementAdapter = cabinetManagementAdapter;
            this.echoingServiceAdapter = echoingServiceAdapter;
            MessageProvider = messageProvider;

            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.ndProfileAttributesGroupAdapter = ndProfileAttributesGroupAdapter;
            this.promptIfEmptyHelper = promptIfEmptyHelper;

            this.saveAsDialogVisualSettings = saveAsDialogVisualSettings;

            Logger = exceptionLogger;

            // Starting in Ready lets the first close request through OnViewClosing without being
            // cancelled.
            DialogSavingProcessState = SavingProcessState.Ready;

            ProfileTemplatesViewModel = profileTemplatesViewModel;
            // Ties the child view models' lifetime to this dialog, so they are disposed with it.
            ProfileTemplatesViewModel.DisposeWith(this);
            SecurityTemplatesViewModel = securityTemplatesViewModel;
            securityTemplatesViewModel.DisposeWith(this);

            ViewLoaded = ReactiveCommand.Create();
            ViewLoaded.SubscribeSafe(_ =>
            {
                // A fresh token source is made on every view load; OnViewClosing cancels it when
                // the dialog closes while Ready.
                CloseDialogCancellationTokenSource = new CancellationTokenSource();
                ShowGroupedAttributesPanel = ndProfileAttributesGroupAdapter.IsProfileGroupsConfigured();
                OnViewLoaded();
            }, exceptionLogger);
            ViewUnloaded = ReactiveCommand.Create();
            ViewUnloaded.SubscribeSafe(_ => { OnViewUnloaded(); }, exceptionLogger);

            // Each time SaveSelected is replaced, its IsExecuting stream is mirrored into
            // IsLoading; a null command is passed through NullCheck instead of being subscribed.
            this.WhenAnyValue(model => model.SaveSelected).SubscribeUISafe(
                change => change.NullCheck(c => c.IsExecuting.Subscribe(isLoading => { IsLoading = isLoading; })),
                exceptionLogger);

            // Fires whenever SetProfileAttributes raises the ProfileAttributes change, so the new
            // list takes part in this view model's validation.
            this.ObservableForProperty(viewModel => viewModel.ProfileAttributes)
                .SubscribeUISafe(OnProfileAttributesChanged, exceptionLogger);

            this.InitializeSelectedProfileTemplateSubscription();
                     
            // The child's selection is copied here; the subscription on this class's own
            // SelectedSecurityTemplate then pushes permissions into the Model.
            ProfileTemplatesViewModel.ObservableForProperty(vm => vm.SelectedProfileTemplate)
                .SubscribeUISafe(profileTemplate => { SelectedProfileTemplate = profileTemplate.Value; }, Logger).DisposeWith(this);
            securityTemplatesViewModel.ObservableForProperty(vm => vm.SelectedSecurityTemplate)
                .SubscribeUISafe(securityTemplate => { SelectedSecurityTemplate = securityTemplate.Value; }, Logger).DisposeWith(this);
            this.ObservableForProperty(viewModel => viewModel.SelectedSecurityTemplate)
                .SubscribeUISafe(OnSelectedSecurityTemplateChanged, exceptionLogger);
            // Assigning a new Model resets the dialog state through Initialize.
            this.ObservableForProperty(viewModel => viewModel.Model)
                .SubscribeUISafe(_ => { Initialize(); },
                                 exceptionLogger);
            // The directory populated in the navigation tree becomes the Model's save target.
            navigationTreeViewModel.ObservableForProperty(viewModel => viewModel.PopulatedDirectory)
                .SubscribeUISafe(change => { OnSelectedDirectoryChanged(change.Value); }, exceptionLogger);

            // Both cases act only when loading ends. The initial false value does nothing, because
            // IsBunchLoad and isPreSaveLoad start out false.
            this.WhenAnyValue(vm => vm.AreProfileAttributesLoading)
                .SubscribeUISafe(loading =>
                {
                    // After a bulk load the profile template selection is cleared and every
                    // attribute is validated. The return keeps the pre-save path from running in
                    // the same notification.
                    if (IsBunchLoad && !loading)
                    {
                        ProfileTemplatesViewModel.SelectedProfileTemplate = null;
                        IsBunchLoad = false;
                        ValidateProfileAttributes();
                        return;
                    }

                    if (this.isPreSaveLoad && !loading)
                    {
                        // The flag is cleared before ValidateAndExecute is called, so a later
                        // loading cycle does not start another save.
                        this.isPreSaveLoad = false;
                        this.ValidateAndExecute();
                    }
                }, exceptionLogger);

            securityTemplatesViewModel.WhenAnyValue(vm => vm.FreezeAcl)
                .SubscribeUISafe(value =>
                {
                    // A FreezeAcl value that arrives while Model is null is dropped; this
                    // subscription does not apply it again when a Model is later set.
                    if (Model != null)
                    {
                        Model.FreezAcl = value;

                    }
                }, exceptionLogger).DisposeWith(this);

        }
        public IReactiveCommand<object> ViewLoaded { get; private set; }
        public IReactiveCommand<object> ViewUnloaded { get; private set; }

        /// <summary>
        /// OnViewClosing and FinishDialogSavingProcess read and change this state; any value other
        /// than Ready blocks a close.
        /// </summary>
        public SavingProcessState DialogSavingProcessState { get; set; }

        public IReactiveCommand SaveSelected
        {
            get { return saveSelected; }
            set { this.RaiseAndSetIfChanged(ref saveSelected, value); }
        }

        public IReactiveCommand<object> SaveCommand
        {
            get { return saveCommand; }
            set { this.RaiseAndSetIfChanged(ref saveCommand, value); }
        }
        public IReactiveCommand<object> OpenCommand
        {
            get { return openCommand; }
            set { this.RaiseAndSetIfChanged(ref openCommand, value); }
        }

        public bool AreProfileAttributesEditable
        {
            get { return areProfileAttributesEditable; }
            set { this.RaiseAndSetIfChanged(ref areProfileAttributesEditable, value); }
        }

        /// <summary>
        /// Called when a save ends. Only when a close was blocked during the save (StillBusy) does
        /// it close the dialog now; in every case the state ends as Ready.
        /// </summary>
        public void FinishDialogSavingProcess()
        {
            if (DialogSavingProcessState == SavingProcessState.StillBusy)
            {
                // The state is reset before the close command runs, so OnViewClosing sees Ready
                // and lets the close go through instead of cancelling it again.
                DialogSavingProcessState = SavingProcessState.Ready;
                CloseDialogCommand.Execute(false);
            }

            DialogSavingProcessState = SavingProcessState.Ready;
        }

        private void OnProfileAttributesChanged(IObservedChange<SaveDialogViewModelBase<TModelObserver, TModel>, ProfileAttributesReactiveList> change)
        {
            RegisterChildValidatedViewModels(change.Value);
        }

        private void OnSelectedSecurityTemplateChanged(IObservedChange<SaveDialogViewModelBase<TModelObserver, TModel>, NdSecurityTemplate> change)
        {
            
            // Model must already be set here. The selected template's permissions are copied into
            // a new list on the Model.
            Model.Permissions = change.Value.NullCheck(securityTemplate => securityTemplate.Permissions.ToList());
        }

        /// <summary>
        /// A close during a save is cancelled and remembered as StillBusy; otherwise pending work
        /// tied to CloseDialogCancellationTokenSource is cancelled.
        /// </summary>
        protected void OnViewClosing(CancelEventArgs args)
        {
            if (DialogSavingProcessState != SavingProcessState.Ready)
            {
                args.Cancel = true;
                DialogSavingProcessState = SavingProcessState.StillBusy;
            }
            else
            {
                CloseDialogCancellationTokenSource.NullCheck(i => i.Cancel());
            }
        }

        protected abstract void OnViewLoaded();
        protected abstract bool ValidateBeforeSave();

        /// <summary>
        /// Runs on every Model change. It clears selections, hides security templates and turns off
        /// error display. SetProfileAttributes with null empties the attribute list and raises its
        /// change notification.
        /// </summary>
        protected virtual void Initialize()
        {
	        
            AreProfileAttributesEditable = false;
            ShowSecurityTemplates = false;
            SelectedProfileTemplate = null;
            SelectedSecurityTemplate = null;
            SetProfileAttributes(null, null, false, false);
            DisplayErrors = false;
        }

        protected virtual void OnViewUnloaded()
        {
            // Predefined attributes apply to a single showing of the view and are cleared on
            // unload.
            PredefinedProfileAttributes = null;
        }

        /// <summary>
        /// Builds a template from the Model's current attribute values, renames it, and stores it
        /// for the current cabinet. Model.CurrentCabinet must be set; OnSuccessfulValidation
        /// catches any failure here.
        /// </summary>
        private void UpdateRecentProfileTemplate()
        {
            ProfileTemplatesViewModel.RecentProfileTemplate = Tools.ProfileAttributesHelper.CreateProfileTemplateFromAttributes(Model.ProfileAttributes);
            ProfileTemplatesViewModel.RecentProfileTemplate.Name = Resources.RecentProfileTemplateName;
            echoingServiceAdapter.SaveRecentProfileTemplate(ProfileTemplatesViewModel.RecentProfileTemplate, Model.CurrentCabinet.Id);
        }

        protected virtual bool ShouldSetPredefinedAttributes()
        {
            return false;
        }

        protected CancellationTokenSource CloseDialogCancellationTokenSource { get; set; }

        /// <summary>
        /// With no directory, both the parent workspace id and the selected directory model become
        /// null.
        /// </summary>
        protected virtual void OnSelectedDirectoryChanged(ItemViewModel selectedDirectory)
        {
            Model.ParentWorkspaceId = selectedDirectory.NullCheck(sd => sd.GetParentWorkspace())?.Id;
            Model.SelectedDirectoryModel = selectedDirectory.NullCheck(sd => sd.Model);
        }

        /// <summary>
        /// ProfileAttributes must be set, since Any is called on it directly. If a lookup attribute
        /// has typed text that is not yet applied, its value is resolved with a partial search and
        /// the save is deferred until loading ends. Example: out of three attributes, one lookup
        /// holds "abc" unapplied, so only that one runs SetValueCommand.
        /// </summary>
        protected virtual void OnSave()
        {
            if (ProfileAttributes.Any(attr => attr.UseLookup && !string.IsNullOrWhiteSpace(attr.AttributeValue) && !attr.IsApplied))
            {
                isPreSaveLoad = true;
                foreach (var profileAttributeViewModel in ProfileAttributes)
                {
                    if (profileAttributeViewModel.UseLookup && !string.IsNullOrWhiteSpace(profileAttributeViewModel.AttributeValue) && !profileAttributeViewModel.IsApplied)
                    {
                        isPreSaveLoad = true;
                        var pretendedAttributeValueToSet = new PretendedAttributeValueToSet {PretendedValue = profileAttributeViewModel.AttributeValue, PartialSearch = true};
                        profileAttributeViewModel.SetValueCommand.Execute(pretendedAttributeValueToSet);
                    }
                }
            }
            else
            {
                ValidateAndExecute();
            }
        }

        /// <summary>
        /// The base returns an empty id; subclasses that support overwriting as a new document
        /// return the container to use.
        /// </summary>
        protected virtual string GetOverwriteAsNewDocumentContainerContainerId(bool? allowFileInWorkspaces, bool? forceFolderingEnabled)
        {
            return string.Empty;
        }

        /// <summary>
        /// Turns on error display and takes every attribute out of edit mode before validating.
        /// When ValidateBeforeSave fails, it focuses the first failing field from Validate; if
        /// Validate passes, it focuses the first attribute whose required check fails instead.
        /// </summary>
        private void ValidateAndExecute()
        {
            DisplayErrors = true;

            if (ProfileAttributes != null)
            {
                foreach (var attr in ProfileAttributes)
                {
                    attr.IsInEditMode = false;
                }
            }

            if (ValidateBeforeSave())
            {
                OnSuccessfulValidation();
            }
            else
            {
                var validationResults = Validate();
                if (!validationResults.IsValid)
                {
                    FocusFirstInvalidField(validationResults);
                }
                else
                {
                    IEnumerable<ProfileAttributeViewModel> invalidProfileAttributes = ProfileAttributes.Where(a => a.Model.CheckRequired() == ProfileRequiredCheckResult.Failed);
                    foreach (var invalidAttribute in invalidProfileAttributes)
                    {
                        // Stops at the first attribute that can be focused, so only one field
                        // enters edit mode.
                        if (FocusInvalidProfileAttribute(invalidAttribute))
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// A failure while saving the recent template is logged and does not stop the save itself.
        /// </summary>
        protected virtual void OnSuccessfulValidation()
        {
            try
            {
                UpdateRecentProfileTemplate();
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }

            SaveSelected.Execute(this);
        }

        /// <summary>
        /// Runs only when attributes are editable. It goes through the validation targets that are
        /// ProfileAttribute models and focuses the first one with an enabled view model, searching
        /// in the list's display order.
        /// </summary>
        protected virtual void FocusFirstInvalidField(ValidationResults validationResults)
        {
            if ((ProfileAttributes != null) && AreProfileAttributesEditable)
            {
                var profileAttributes = validationResults
                    .Select(vr => new { vr, vrTarget = vr.Target as ProfileAttribute })
                    .Where(a => a.vrTarget != null)
                    .Select(a => a.vrTarget)
                    .ToList();

                foreach (var target in profileAttributes)
                {
                    // Hidden dynamic attributes are revealed before the search, so an invalid one
                    // among them can be found and focused.
                    ProfileAttributes.ShowInvalidDynamicAttributes();
                    ProfileAttributeViewModel attributeToFocus = ProfileAttributes
                        .GetOrderedCollection()
                        .FirstOrDefault(pavm => pavm.IsEnabled && pavm.Model == target);

                    if (FocusInvalidProfileAttribute(attributeToFocus))
                        return;
                }
            }
        }

        /// <summary>
        /// Returns false for null, which lets callers move on to the next candidate; otherwise it
        /// expands the groups that hold invalid attributes and puts this attribute into edit mode.
        /// </summary>
        protected virtual bool FocusInvalidProfileAttribute(ProfileAttributeViewModel viewModel)
        {
            if (viewModel != null)
            {
                ProfileAttributes.ExpandAllGroupsWithInvalidAttributes();
                viewModel.IsInEditMode = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies location metadata into the Model, then applies profile attributes in priority
        /// order: predefined attributes, then retained attributes for the email address, then the
        /// cabinet's default template.
        /// </summary>
        protected void SetMetadata(LoadLocationMetadataResult loadLocationMetadataResult, SuggestedLocationsLoadingData suggestedLocationsLoadingData)
        {
            var prevCabinetId = Model.CurrentCabinet?.Id;
            var cabinetId = loadLocationMetadataResult?.LocationCabinetMetadata?.Id;
            var allowFileInWorkspaces = loadLocationMetadataResult?.LocationCabinetMetadata?.AllowFileInWorkspaces;
            var forceFolderingEnabled = loadLocationMetadataResult?.LocationCabinetMetadata?.ForceFoldering;

            Model.SaveDtoModel.CabinetInfo = loadLocationMetadataResult?.LocationCabinetInfo;            
            Model.ParentCabinetId = cabinetId;
            // A cabinet destination files to the cabinet itself; any other folder files to its own
            // id. Example: a folder with id "F1" in cabinet "C1" gives "F1", while a cabinet
            // destination gives "C1".
            Model.FilingContainerId = Model.SelectedDirectoryModel.NullCheck(info => info.ItemType.IsCabinetDestination(allowFileInWorkspaces) ? cabinetId : info.Id);
            Model.IsCabinetDestination = Model.SelectedDirectoryModel.NullCheck(info => info.ItemType.IsCabinetDestination(allowFileInWorkspaces));
            Model.SaveDtoModel.OverwriteAsNewDocumentContainerContainerId = GetOverwriteAsNewDocumentContainerContainerId(allowFileInWorkspaces, forceFolderingEnabled);

            // Cabinet data is replaced only when the cabinet id changes, so moving between folders
            // of the same cabinet keeps the Model's current cabinet objects.
            if (prevCabinetId != cabinetId)
            {
                Model.CurrentCabinet = loadLocationMetadataResult?.LocationCabinetMetadata;
                Model.CurrentCabinetInfo = loadLocationMetadataResult?.LocationCabinetInfo;
                Model.CurrentCabinetSettings = loadLocationMetadataResult?.LocationCabinetSettings;
            }

            bool profileAttributesApplied = false;
            // Retained attributes are looked up only with an email address, a selected directory,
            // and a retain mode other than DoNotRetain.
            if (!String.IsNullOrEmpty(suggestedLocationsLoadingData?.EmailAddress) && Model.SelectedDirectoryModel != null)
            {
                if (suggestedLocationsLoadingData?.RetainProfileAttributesMode != RetainProfileAttributeMode.DoNotRetain)
                {
                    OperationResult<NdProfileTemplate> result =
                        ndFileExplorerAdapter.GetLocationRetainedAttributes(
                             suggestedLocationsLoadingData.EmailAddress, Model.SelectedDirectoryModel.Id);

                    if (result?.HasResult == true)
                    {
                        SelectedProfileTemplate = result.Result;
                        profileAttributesApplied = true;
                    }
                }
            }

            // Predefined attributes take precedence and return early, so the default template
            // below is not applied.
            if (ShouldSetPredefinedAttributes())
            {
                this.ApplyPredefinedAttributes(PredefinedProfileAttributes, loadLocationMetadataResult?.DefaultProfileTemplate);
                return;
            }
            // The default template is applied only when no retained template was found.
            if(!profileAttributesApplied)
            {
                if (loadLocationMetadataResult?.DefaultProfileTemplate != null)
                    this.ApplyProfileTemplate(loadLocationMetadataResult?.DefaultProfileTemplate);
            }
        }

        /// <summary>
        /// A null cabinet id skips profile template setup. Security templates load only when the
        /// visual setting allows them and a cabinet is known; otherwise they are hidden.
        /// </summary>
        protected void LoadTemplates(string cabinetId, StorageItemInfo initialAccessSource, List<NdProfileTemplate> profileTemplates)
        {
            if (cabinetId != null)
            {
                ProfileTemplatesViewModel.InitializeProfileTemplates(cabinetId, profileTemplates);
            }

            if (saveAsDialogVisualSettings.SecurityTemplatesVisibilitySetting && cabinetId != null)
            {
                SecurityTemplatesViewModel.LoadSecurityTemplates(cabinetId, initialAccessSource);
            }
            else
            {
                SecurityTemplatesViewModel.ShowSecurityTemplates = false;
            }
        }

        /// <summary>
        /// Returns info, metadata and settings for a cabinet. When the id equals the current
        /// cabinet's id, the Model's cached values are reused without adapter calls; otherwise each
        /// value is fetched, and failed results become null.
        /// </summary>
        protected Tuple<CabinetInfo, CabinetMetadata, NdCabinetSettings> GetCabinetMetadata(string cabinetId)
        {
            var prevCabinetId = Model.CurrentCabinet?.Id;
            var cabinetInfo = prevCabinetId == cabinetId ? Model.CurrentCabinetInfo : cabinetId.NullCheck(id => cabinetManagementAdapter.GetCabinetInfo(id).ToResult(null));
            CabinetMetadata cabinetMetadata = null;
            NdCabinetSettings cabinetSettings = null;
            if (prevCabinetId == cabinetId)
            {
                cabinetMetadata = Model.CurrentCabinet;
                cabinetSettings = Model.CurrentCabinetSettings;
            }
            else
            {
                var shortCabinet =
                    cabinetId.NullCheck(id => cabinetManagementAdapter.GetShortCabinetMetadata(id).ToResult(null));
                if (shortCabinet != null)
                {
                    cabinetMetadata = new CabinetMetadata(shortCabinet);
                }

                cabinetSettings =
                    cabinetId.NullCheck(id => cabinetManagementAdapter.GetCabinetSettings(id).ToResult(null));
            }

            if (cabinetMetadata != null)
            {
                // The recent profile template is refreshed only when metadata was found, using
                // that cabinet's id.
                ProfileTemplatesViewModel.RecentProfileTemplate = this.echoingServiceAdapter.GetRecentProfileTemplate(cabinetMetadata.Id);
            }
            
            return new Tuple<CabinetInfo, CabinetMetadata, NdCabinetSettings>(cabinetInfo, cabinetMetadata, cabinetSettings);


        }

        public ProfileTemplatesViewModel ProfileTemplatesViewModel { get; private set; }
        public SecurityTemplatesViewModel SecurityTemplatesViewModel { get; private set; }
        public bool ShowProfileAttributes
        {
            get { return showProfileAttributes; }
            set { this.RaiseAndSetIfChanged(ref showProfileAttributes, value); }
        }
        public bool ShowSecurityTemplates
        {
            get { return showSecurityTemplates; }
            set { this.RaiseAndSetIfChanged(ref showSecurityTemplates, value); }
        }

        /// <summary>
        /// Read-only. SetProfileAttributes replaces the list and raises the change that registers
        /// it for validation.
        /// </summary>
        public ProfileAttributesReactiveList ProfileAttributes => profileAttributes;

        public NdProfileTemplate SelectedProfileTemplate
        {
            get { return selectedProfileTemplate; }
            set { this.RaiseAndSetIfChanged(ref selectedProfileTemplate, value); }
        }

        public NdSecurityTemplate SelectedSecurityTemplate
        {
            get { return selectedSecurityTemplate; }
            set { this.RaiseAndSetIfChanged(ref selectedSecurityTemplate, value); }
        }

        /// <summary>
        /// Recomputed on each view load from whether profile groups are configured.
        /// </summary>
        public bool ShowGroupedAttributesPanel { get; private set; }

        public bool IsLoading
        {
            get { return isLoading; }
            set { this.RaiseAndSetIfChanged(ref isLoading, value); }
        }
        /// <summary>
        /// Set by callers before a bulk attribute load; the AreProfileAttributesLoading
        /// subscription clears it once loading ends.
        /// </summary>
        public bool IsBunchLoad { get; set; }

        /// <summary>
        /// The field is written directly and the change is raised by hand, which triggers the
        /// validation registration in the constructor. A null list passes null models to the prompt
        /// helper.
        /// </summary>
        public void SetProfileAttributes(ProfileAttributesReactiveList attributesList, string cabinetId, bool isDocumentAdministrator, bool isNewDocument)
        {
            profileAttributes = attributesList;
            promptIfEmptyHelper.UpdateTreatAsRequired(attributesList?.Select(attribute => attribute.Model), cabinetId, isDocumentAdministrator, isNewDocument);
            this.RaisePropertyChanged(model => model.ProfileAttributes);
        }
        /// <summary>
        /// Forces every attribute to show and recheck its errors, then moves focus to the first
        /// invalid one.
        /// </summary>
        private void ValidateProfileAttributes()
        {
            foreach (var attribute in ProfileAttributes)
            {
                attribute.DisplayErrors = true;
                attribute.IsInEditMode = false;
                attribute.ForceValidation();
            }
            ProfileAttributesHelper.SetFocusToFirstInvalidProfile(ProfileAttributes);
        }
        public bool AreProfileTemplatesEnabled
        {
            get { return areProfileTemplatesEnabled; }
            set { this.RaiseAndSetIfChanged(ref areProfileTemplatesEnabled, value); }
        }

        public bool AreProfileAttributesLoading
        {
            get { return areProfileAttributesLoading; }
            set { this.RaiseAndSetIfChanged(ref areProfileAttributesLoading, value); }
        }

        public IExceptionLogger Logger { get; private set; }

        public IMessageProvider MessageProvider { get; private set; }

        public ICommand CloseDialogCommand
        {
            get { return closeDialogCommand; }
            set { this.RaiseAndSetIfChanged(ref closeDialogCommand, value); }
        }

        /// <summary>
        /// Set from outside; nothing in this class reads it.
        /// </summary>
        public bool IsForceClosed { get; set; }

        /// <summary>
        /// Used by SetMetadata only when ShouldSetPredefinedAttributes returns true; OnViewUnloaded
        /// clears it.
        /// </summary>
        public List<NdDocumentAttribute> PredefinedProfileAttributes { get; set; }
    }
}
