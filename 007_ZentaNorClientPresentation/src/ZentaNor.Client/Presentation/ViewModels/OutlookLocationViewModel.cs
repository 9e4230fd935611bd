/*
 * Represents one destination location for saving an item: it builds the location's path text and
 * tooltip, and loads cabinet metadata and profile attributes. InitializeViewModel must run first,
 * because it sets Location, Model and suggestedLocationsLoadingData, which every other member
 * reads. LoadLocationMetadata does its blocking adapter calls on asyncScheduler and writes its
 * results into the shared LocationModel. The UI-thread callback in InitializeLocationMetaData then
 * turns the loaded attributes into view models and applies security, profile and retained
 * templates. Subscriptions and child view models are tied to this instance through DisposeWith.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class OutlookLocationViewModel : BaseLocationViewModel
    {
        private readonly ICabinetManagementAdapter cabinetManagementAdapter;
        private readonly ViewModelFactory viewModelFactory;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IScheduler asyncScheduler;
        private readonly ISaveAsDialogVisualSettings saveAsDialogVisualSettings;
        /// <summary>
        /// Assigned only in InitializeViewModel; the metadata callback reads its retain mode and
        /// email address.
        /// </summary>
        private SuggestedLocationsLoadingData suggestedLocationsLoadingData;
        /// <summary>
        /// Backing field for Model; lines that read it directly skip the attribute copying done by
        /// the Model getter.
        /// </summary>
        private LocationModel model;

        public OutlookLocationViewModel(
            INdFileExplorerAdapter ndFileExplorerAdapter,
            IExceptionLogger exceptionLogger,
            ITaskFactoryHelper taskFactoryHelper,
            ICabinetManagementAdapter cabinetManagementAdapter,
            ViewModelFactory viewModelFactory,
            IEchoingServiceAdapter echoingServiceAdapter,
            IMessageProvider messageProvider,
            IScheduler asyncScheduler,
            INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter,
            SecurityTemplatesViewModel securityTemplatesViewModel,
            ProfileTemplatesViewModel profileTemplatesViewModel,
            IPromptIfEmptyHelper promptIfEmptyHelper,
            ISaveAsDialogVisualSettings saveAsDialogVisualSettings)
            : base(exceptionLogger,
                cabinetManagementAdapter,
                ndFileExplorerAdapter,
                taskFactoryHelper,
                messageProvider,
                ndProfileAttributesGroupAdapter,
                profileTemplatesViewModel,
                promptIfEmptyHelper)
        {
            this.cabinetManagementAdapter = cabinetManagementAdapter;
            this.viewModelFactory = viewModelFactory;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.asyncScheduler = asyncScheduler;
            this.saveAsDialogVisualSettings = saveAsDialogVisualSettings;
            SecurityTemplatesViewModel = securityTemplatesViewModel;
            // Ties the security templates view model's lifetime to this view model.
            SecurityTemplatesViewModel.DisposeWith(this);
            CanRemoveLocation = true;
        }

        public ItemViewModel Location { get; set; }

        public bool ForceValidateOnLoadingFinished { get; set; }

        /// <summary>
        /// LocationImage and LocationName dereference Location, so they are only meaningful after
        /// InitializeViewModel has set it.
        /// </summary>
        public override System.Windows.Media.Imaging.BitmapSource LocationImage => Location.Image;

        public override string LocationName => Location.Name;

        public LocationModel Model
        {
            get
            {
                // Every read of Model first copies the current attribute state into the stored
                // model, so each Model.X access below rebuilds the ProfileAttributes list. For
                // example, three attribute view models give a list of three models.
                model.LocationProfileAttributes = LocationProfileAttributes;
                model.ProfileAttributes = ProfileAttributes.Select(attribute => attribute.Model).ToList();
                return model;
            }

            private set => model = value;
        }

        public SecurityTemplatesViewModel SecurityTemplatesViewModel { get; private set; }

        public override bool ShowSecurityTemplates => saveAsDialogVisualSettings.SecurityTemplatesVisibilitySetting;

        protected override void LoadLocationPath()
        {
            try
            {
                // GetPath returns null on any failure, and the NullCheck calls below then leave
                // LocationPath null.
                var path = GetPath();

                Model.TreeLocationPath = Location.NullCheck(i => NavigationSettingsHelper.GetLocationPath(i), string.Empty);
                var fullLocationPath = path.NullCheck(items => PathGeneratorHelper.ConvertPathItemsToSolidPath(items), default(string));
                Model.LocationPath = fullLocationPath;
                // Removes one trailing element, the location itself, so the tooltip shows the
                // location name with its parent path; an empty parent falls back to the
                // unavailable caption.
                var parentPath = PathGeneratorHelper.RemovePathElements(fullLocationPath, 1, true, true);
                PathToolTip = !string.IsNullOrEmpty(parentPath) ? string.Format(Properties.Resources.RecentLocationToolTipFormatter, Location.Name, parentPath) : Properties.Resources.PathUnavailableCaption;
            }
            catch(Exception ex)
            {
                // Any exception while building the path still leaves a usable tooltip, and the
                // exception is logged.
                PathToolTip = Properties.Resources.PathUnavailableCaption;
                Logger.Log(ex, true, false);
            }
        }

        private List<AddressBarItemViewModel> GetPath()
        {
            try
            {
                var parentLineLocal = Location.GetParentLine();
                var repositoriesCount = GetUserRepositoriesCount();
                // If the local parent chain already ends at a cabinet, the path is built without a
                // server call. Reversing the chain puts the cabinet first, which is why First().Id
                // is used as the root id below.
                if(parentLineLocal.Last().Model.NullCheck(model => model.ItemType == StorageItemType.Cabinet, false))
                {
                    parentLineLocal.Reverse();
                    // Null when the location has no parent workspace.
                    Model.ParentWorkspaceId = Location.NullCheck(i => i.GetParentWorkspace(), null)?.NullCheck(pw => pw.Id, null);
                    return parentLineLocal.Select(x => new AddressBarItemViewModel
                    {
                        Title = x.Name,
                        Tag = x,
                        IsVisibleInAddressbar = PathGeneratorHelper.IsStorageItemTypeVisible(x.Model.ItemType, repositoriesCount, parentLineLocal.First().Id, NdFileExplorerAdapter, null)
                    }).ToList();
                }
                else
                {
                    // The local chain does not reach a cabinet, so the path comes from the server
                    // instead.
                    return BuildLocationPathUseServerData(repositoriesCount, Location.Model);
                }
            }
            catch
            {
                return null;
            }
        }

        private List<AddressBarItemViewModel> BuildLocationPathUseServerData(int repositoriesCount, StorageItemInfo locationInfo)
        {
            var splittedPath = GetLocationPathFromServer(locationInfo);
            // Takes the first workspace in the server path; this is null when the path contains
            // none.
            Model.ParentWorkspaceId = splittedPath
                .Where(path => path.Type == StorageItemType.Workspace)
                .Select(workspace => workspace.Id)
                .FirstOrDefault();

            // First throws when the server path has no cabinet; GetPath catches that and returns
            // null.
            return ConvetPathToAddressBarItem(splittedPath, repositoriesCount, splittedPath.First(pathItem => pathItem.Type == StorageItemType.Cabinet).Id);
        }

        private LoadLocationMetadataResult LoadLocationMetadata()
        {
            // The finally block clears this flag and sets BringIntoView on every exit, including
            // validation failure and exceptions.
            IsProfileAttributesLoading = true;
            try
            {
                // Clears the attributes held by the security templates view model before the new
                // location's data arrives.
                SecurityTemplatesViewModel.UpdateProfileAttributes(null, true);

                var locationMetadata = ProfileAttributesHelper.GetProfileAttributes(Location, cabinetManagementAdapter, true, null);
                // Exceptions raised by any of these adapter calls reach the catch below, which
                // logs them and reports that the data was not loaded completely.
                var locationCabinet = new CabinetMetadata(cabinetManagementAdapter.GetShortCabinetMetadata(locationMetadata.CabinetId).ToResultOrException(false));
                var cabinetContainerPermission = NdFileExplorerAdapter.GetUserPermission(Location.Id, null);
                // The permission is null when the adapter call has no result; IsValid receives it
                // as is.
                var cabinetPermission = cabinetContainerPermission.HasResult ? cabinetContainerPermission.Result : null;
                Model.CurrentCabinet = locationCabinet;
                Model.CurrentCabinetId = locationCabinet.Id;
                var locationCabinetInfo = cabinetManagementAdapter.GetCabinetInfo(locationCabinet.Id).ToResultOrException(false);
                Model.CabinetInfo = locationCabinetInfo;
                Model.AllowClosedAttributes = LocationMetadataLoadingHelper.CheckFilingToClosedAttributesAllowed(model.CabinetInfo, echoingServiceAdapter);
                // A validation failure sets the model's error text and returns null, and the Where
                // filter in InitializeLocationMetaData then drops the null.
                if(!Model.IsValid(cabinetPermission))
                {
                    ErrorText = Model.ValidationError;
                    HasError = true;
                    return null;
                }

                var profileAttributes = locationMetadata.ProfileAttributes;
                // LocationProfileAttributes is replaced only when the location carries attributes;
                // otherwise the earlier value stays.
                if(profileAttributes.Any())
                {
                    LocationProfileAttributes = profileAttributes.Select(i => new ProfileAttribute {Id = i.Id, Value = i.Value}).ToList();
                }

                Model.ParentCabinetId = locationCabinet.Id;

                // Whether filing goes to the cabinet depends on the selected item type and on the
                // cabinet allowing files in workspaces. When it does, the container id is the
                // cabinet id; otherwise it is the selected directory's id.
                Model.IsCabinetDestination = Model.SelectedDirectoryModel.ItemType.IsCabinetDestination(locationCabinet.AllowFileInWorkspaces);
                Model.FilingContainerId = Model.IsCabinetDestination
                    ? locationCabinet.Id
                    : Model.SelectedDirectoryModel.Id;
                if(locationCabinet != null)
                {
                    RecentProfileTemplate = echoingServiceAdapter.GetRecentProfileTemplate(locationCabinet.Id);
                }
                return LocationMetadataLoadingHelper.BuildLoadLocationMetadataResultWithDefaultProfile(locationCabinetInfo, locationCabinet, null, profileAttributes, cabinetManagementAdapter, Logger, false);
            }
            catch(Exception ex)
            {
                Logger.Log(ex, true, false);
                ErrorText = Properties.Resources.LocationDataNotLoadedCompletely;
                HasError = true;
                return null;
            }
            finally
            {
                IsProfileAttributesLoading = false;
                BringIntoView = true;
            }
        }

        protected override void InitializeLocationMetaData()
        {
            // Loads the metadata on asyncScheduler and applies it on the UI thread. Null results
            // from validation failure or exceptions never reach the callback.
            Observable.Start(() => LoadLocationMetadata(), asyncScheduler)
                .Where(result => result != null)
                .SubscribeUISafe(result =>
                {
                    if(result?.LocationProfile != null)
                    {
                        // Closed attributes are offered only if the cabinet allows filing to them.
                        // Linked attributes are resolved before the list is built.
                        var attributeViewModels = result.LocationProfile.ConvertAll(attribute => viewModelFactory.CreateProfileAttributeViewModel(attribute, false, true, true, model.AllowClosedAttributes));
                        ProfileAttributesHelper.ResolveLinkedAttributes(attributeViewModels);
                        attributeViewModels.DisposeWith(this);
                        var profileAttributesReactiveList = new ProfileAttributesReactiveList(
                            attributeViewModels,
                            ShowGroupedAttributes && attributeViewModels.Any()
                                ? NdProfileAttributesGroupAdapter.GetGroups(result.LocationCabinetMetadata.Id, attributeViewModels.Select(i => i.Model.Id).ToList())
                                : null);
                        SecurityTemplatesViewModel.UpdateProfileAttributes(attributeViewModels, false);
                        SetProfileAttributes(profileAttributesReactiveList, result.LocationCabinetMetadata.Id, IsForNewDocument, IsForNewDocument);
                        // Workspace-based and read-only attributes are disabled only when a
                        // selected directory is known. Read-only ones stay editable for cabinet
                        // admins.
                        if(Model.SelectedDirectoryModel != null)
                        {
                            ProfileTemplatesAwareViewModelExtensions.DisableWorkspaceBasedProfileAttributes(this, Model.SelectedDirectoryModel.ItemType, Model.CabinetInfo.WorkspaceAttributeId);
                            ProfileTemplatesAwareViewModelExtensions.DisableReadOnlyAttributes(this, result.LocationCabinetInfo?.IsUserCabinetAdmin == true);
                        }
                    }
                    // Profile templates are shown only when the location has at least one
                    // attribute.
                    ProfileTemplatesViewModel.ShowProfileTemplates = ProfileAttributes.Any();
                    ProfileTemplatesViewModel.RecentProfileTemplate = RecentProfileTemplate;
                    ProfileTemplatesViewModel.InitializeProfileTemplates(result.LocationCabinetMetadata.Id, result.ProfileTemplates);
                    SecurityTemplatesViewModel.LoadSecurityTemplates(result.LocationCabinetMetadata.Id, Location.Model);
                    bool isMaintained = false;
                    // When retention is enabled, attributes retained for this email address and
                    // location take priority. If a result is found, the default template is not
                    // applied.
                    if(suggestedLocationsLoadingData.RetainProfileAttributesMode != RetainProfileAttributeMode.DoNotRetain)
                    {
                        var maintainedProfileAttributes = NdFileExplorerAdapter.GetLocationRetainedAttributes(suggestedLocationsLoadingData.EmailAddress, Location.Id);
                        if(maintainedProfileAttributes?.HasResult == true)
                        {
                            SelectedProfileTemplate = maintainedProfileAttributes.Result;
                            isMaintained = true;
                        }
                    }
                    if(!isMaintained)
                    {
                        if(result?.DefaultProfileTemplate != null)
                        {
                            this.ApplyProfileTemplate(result.DefaultProfileTemplate);
                        }
                    }
                    // Runs the completion command, if one is set, only after all attributes and
                    // templates are applied.
                    OnLoadingFinished.NullCheck(i => i.Execute(this));
                    ShowProfileAndSecurityPanel = true;
                }, Logger)
                .DisposeWith(this);
        }

        /// <summary>
        /// Fields are set before the subscriptions and the base initialization because these read
        /// Model and Location.
        /// </summary>
        public void InitializeViewModel(ItemViewModel location, bool forceValidateOnLoadingFinished, SuggestedLocationsLoadingData suggestedLocationsLoadingData, bool showGroupedAttributes)
        {
            this.suggestedLocationsLoadingData = suggestedLocationsLoadingData;
            ForceValidateOnLoadingFinished = forceValidateOnLoadingFinished;
            Location = location;
            Model = new LocationModel(location.Model);
            ShowGroupedAttributes = showGroupedAttributes;

            // Each change of the selected security template copies its permissions into the model;
            // a null template gives null permissions.
            SecurityTemplatesViewModel.WhenAnyValue(viewModel => viewModel.SelectedSecurityTemplate)
                .Select(securityTemplate => securityTemplate.NullCheck(template => template.Permissions.ToList(), null))
                .SubscribeUISafe(permissions => Model.Permissions = permissions, Logger)
                .DisposeWith(this);
            // Keeps the model's FreezeAcl in step with the security templates view model.
            SecurityTemplatesViewModel.WhenAnyValue(vm => vm.FreezeAcl).SubscribeUISafe(value => Model.FreezeAcl = value, Logger).DisposeWith(this);

            InitializeViewModel(Location.Id);
        }

        public void SelectPrivateAccessTemplateWhenSecurityTemplatesWillBeLoaded()
        {
            // Waits for the first non-null template list and selects its first entry, which is
            // null if the list is empty. Take(1) then ends the subscription.
            this.WhenAnyValue(vm => vm.SecurityTemplatesViewModel.SecurityTemplates)
                .Where(templates => templates != null)
                .Take(1)
                .SubscribeUISafe(_ =>
                    {
                        SecurityTemplatesViewModel.SelectedSecurityTemplate = SecurityTemplatesViewModel.SecurityTemplates.FirstOrDefault();
                    }
                    , Logger)
                .DisposeWith(this);
        }

        public IObservable<bool> GetAppliedAttributesObservable()
        {
            // Skip(1) drops the value WhenAnyValue emits on subscribe, so this fires once on the
            // next change to not loading, such as a change from true to false. If the flag never
            // changes, it never emits.
            return this.WhenAnyValue(vm => vm.AreProfileAttributesLoading)
                .Skip(1)
                .Where(isLoading => !isLoading)
                .Take(1);
        }
    }
}
