/*
 * Presents one storage location with its profile attributes, a path tooltip and a profile-template
 * panel, on top of BaseLocationViewModel. A caller passes the location, attributes, cabinet data
 * and any error to InitializeViewModel, which stores them and then hands location.Id to the base
 * overload. The LoadLocationPath and InitializeLocationMetaData overrides read that stored state.
 * Attribute setup runs synchronously on the caller's thread. The recent profile template is then
 * fetched on asyncScheduler and applied to ProfileTemplatesViewModel when the fetch completes.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Media.Imaging;
using static ZentaNor.Client.Presentation.Tools.PathGeneratorHelper;
using Properties=ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class LocationViewModel : BaseLocationViewModel
    {
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly ICabinetManagementAdapter cabinetManagementAdapter;
        private readonly ViewModelFactory viewModelFactory;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IScheduler asyncScheduler;
        private List<ProfileAttribute> profileAttributes;
        private ShortCabinetMetadata cabinetMetadata;
        private CabinetInfo cabinetInfo;

        public LocationViewModel(INdFileExplorerAdapter ndFileExplorerAdapter,
            IExceptionLogger exceptionLogger,
            ITaskFactoryHelper taskFactoryHelper,
            ICabinetManagementAdapter cabinetManagementAdapter,
            ViewModelFactory viewModelFactory,
            IEchoingServiceAdapter echoingServiceAdapter,
            IMessageProvider messageProvider,
            IScheduler asyncScheduler,
            INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter,
            ProfileTemplatesViewModel profileTemplatesViewModel,
            IPromptIfEmptyHelper promptIfEmptyHelper) : base(exceptionLogger, cabinetManagementAdapter, ndFileExplorerAdapter, taskFactoryHelper, messageProvider, ndProfileAttributesGroupAdapter, profileTemplatesViewModel, promptIfEmptyHelper)
        {
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.cabinetManagementAdapter = cabinetManagementAdapter;
            this.viewModelFactory = viewModelFactory;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.asyncScheduler = asyncScheduler;
        }

        /// <summary>
        /// Builds the tooltip from the server-side path of Location. Any exception falls back to
        /// the path-unavailable caption and is logged, including the one First throws when the path
        /// holds no folder item.
        /// </summary>
        protected override void LoadLocationPath()
        {
            try
            {
                int repositoriesCount = GetUserRepositoriesCount();
                List<NdPathItem> items = GetLocationPathFromServer(Location);
                // The repository count and the id of the first folder in the path feed the
                // address-bar conversion. The resulting solid path is trimmed by
                // RemovePathElements with the arguments 1, true, true.
                string location = RemovePathElements(ConvetPathToAddressBarItem(items, repositoriesCount, items.First(pathItem => pathItem.Type == StorageItemType.Folder).Id).NullCheck(ConvertPathItemsToSolidPath, null), 1, true, true);
                // A null or empty trimmed path shows the unavailable caption instead of the
                // location name and path text.
                PathToolTip = !string.IsNullOrEmpty(location)
                    ? string.Format(Properties.Resources.RecentLocationToolTipFormatter, Location.Name, location)
                    : Properties.Resources.PathUnavailableCaption;
            }
            catch (Exception ex)
            {
                PathToolTip = Properties.Resources.PathUnavailableCaption;
                Logger.Log(ex, true, false);
            }
        }

        /// <summary>
        /// A non-blank locationError sets HasError, which makes InitializeLocationMetaData return
        /// before building any attributes. A null profileAttributes argument becomes an empty list,
        /// so the later ConvertAll and Any calls always have a list.
        /// </summary>
        public void InitializeViewModel(StorageItemInfo location, List<ProfileAttribute> profileAttributes, ShortCabinetMetadata cabinetMetadata, CabinetInfo cabinetInfo, string locationError,
            bool showGroupedAttributes)
        {
            ErrorText = locationError;
            HasError = !string.IsNullOrWhiteSpace(locationError);
            ShowGroupedAttributes = showGroupedAttributes;

            Location = location;
            this.profileAttributes = profileAttributes ?? new List<ProfileAttribute>();
            this.cabinetMetadata = cabinetMetadata;
            this.cabinetInfo = cabinetInfo;

            InitializeViewModel(location.Id);
        }

        protected override void InitializeLocationMetaData()
        {
            if (HasError)
            {
                return;
            }

            // Each attribute becomes a view model with the fixed flags false, true, true.
            // AllowClosedAttributes is read at this point, so only its value at this moment takes
            // effect.
            var attributes = profileAttributes.ConvertAll(attribute => viewModelFactory.CreateProfileAttributeViewModel(attribute, false, true, true, AllowClosedAttributes));

            // Groups are requested only when grouping is on and at least one attribute exists.
            // Otherwise null is passed, so an empty attribute list never reaches the group
            // adapter.
            var profileAttributesGroup = new ProfileAttributesReactiveList(attributes, (ShowGroupedAttributes && attributes.Any())
                ? NdProfileAttributesGroupAdapter.GetGroups(cabinetInfo.Id, attributes.Select(i => i.Model.Id).ToList())
                : null
            );

            SetProfileAttributes(profileAttributesGroup, cabinetInfo.Id, IsForNewDocument, IsForNewDocument);
            ProfileAttributesHelper.ResolveLinkedAttributes(attributes);
            this.DisableWorkspaceBasedProfileAttributes(Location.ItemType, cabinetInfo.WorkspaceAttributeId);
            // When IsUserCabinetAdmin cannot be read, the user is treated as not a cabinet admin.
            this.DisableReadOnlyAttributes(cabinetInfo?.IsUserCabinetAdmin ?? false);
            // Start eagerly pre-loading the recent profile template for drop down performance (184631136)
            IsProfileAttributesLoading = false;
            // The fetch runs on asyncScheduler and happens only when attributes exist. The
            // continuation runs through SubscribeUISafe, which logs errors to Logger, and
            // DisposeWith ties the subscription's lifetime to this view model.
            var disposable = Observable.Start(() => {
                if (profileAttributes.Any()) {
                    RecentProfileTemplate = echoingServiceAdapter.GetRecentProfileTemplate(cabinetMetadata.Id);
                }
            }, asyncScheduler)
                .SubscribeUISafe(_ => {
                    // The template panel shows only when the ProfileAttributes collection has
                    // entries. ShowProfileAndSecurityPanel copies that flag after the templates
                    // are initialized for the cabinet.
                    ProfileTemplatesViewModel.ShowProfileTemplates = ProfileAttributes.Any();
                    ProfileTemplatesViewModel.RecentProfileTemplate = RecentProfileTemplate;
                    ProfileTemplatesViewModel.InitializeProfileTemplates(cabinetMetadata.Id, null);
                    
                    ShowProfileAndSecurityPanel = ProfileTemplatesViewModel.ShowProfileTemplates;
                }, Logger)
                .DisposeWith(this);
        }

        public StorageItemInfo Location { get; private set; }

        public override BitmapSource LocationImage => NdImageProvider.GetImage(Location.ItemType, true);
        /// <summary>
        /// Location is cast to FileNameInfo, so it must be of that type for the name to resolve.
        /// </summary>
        public override string LocationName => ((FileNameInfo)Location).Name;
        public override bool ShowSecurityTemplates => false;
        public bool AllowClosedAttributes { get; set; }
    }
}
