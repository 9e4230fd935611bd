/*
 * Presents and edits the per-application navigation settings, writing each change straight back to
 * the NavigationSettingsAdapter it was built from. The constructor copies the five location
 * settings from the adapter and loads the user's cabinets across all repositories. It then picks
 * the cabinet whose id matches the stored workspace cabinet, and only after that wires up
 * subscriptions. Those subscriptions push every property change back into the adapter. They also
 * derive two flags: whether the cabinet dropdown is usable and whether workspace wording is
 * disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Dal;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;
using LocationNavigationSettings = ZentaNor.Client.Common.Contracts.Enums.LocationNavigationSettings;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class NavigationSettingsViewModel: ReactiveObject
    {
        private readonly NavigationSettingsAdapter navigationSettingsAdapter;
        private readonly IZentaNorAdapter zentaNorAdapter;
        private readonly IUserSettingsAdapter userSettingsAdapter;
        private readonly ViewModelFactory viewModelFactory;
        private readonly IExceptionLogger exceptionLogger;

        /// <summary>
        /// Null when no loaded cabinet matches the adapter's stored cabinet id; the null is
        /// filtered out before reaching the adapter.
        /// </summary>
        private ItemViewModel selectedCabinet;
        /// <summary>
        /// Built once in the constructor by FillUserCabinets and sorted by name; an empty list
        /// means loading found nothing or failed.
        /// </summary>
        private List<ItemViewModel> cabinets;

        private bool isCabinetsListExists;

        private LocationNavigationSettings wEPPOpenNavigation;
        private LocationNavigationSettings wEPPSaveNavigation;
        private LocationNavigationSettings outlookAttachNavigation;
        private LocationNavigationSettings outlookSaveNavigation;
        private LocationNavigationSettings outlookSendAndFileNavigation;

        /// <summary>
        /// Both helpers stay null until InitializeSubscriptions runs, so IsCabinetDropdownEnabled
        /// and AreWorkspaceWordingsDisabled must not be read before the constructor finishes.
        /// </summary>
        private ObservableAsPropertyHelper<bool> isCabinetDropdownEnabled;
        private ObservableAsPropertyHelper<bool> areWorkspaceWordingsDisabled;

        /// <summary>
        /// Only these two location values make a setting depend on a workspace cabinet; any other
        /// value leaves the cabinet dropdown disabled.
        /// </summary>
        private readonly LocationNavigationSettings[] CABINET_RELATED_NAVIGATION_SETTINGS =
        {
            LocationNavigationSettings.OpenToWorkspaceCabinet,
            LocationNavigationSettings.SaveToWorkspaceCabinet
        };

        /// <summary>
        /// These two flags record which application group is currently selected, and both derived
        /// flags depend on them.
        /// </summary>
        private bool isWordExcelPowerPointAdobeComboboxItemSelected;
        private bool isOutlookComboboxItemSelected;

        public NavigationSettingsViewModel(NavigationSettingsAdapter navigationSettingsAdapter,
            IZentaNorAdapter zentaNorAdapter,
            IUserSettingsAdapter userSettingsAdapter,
            ViewModelFactory viewModelFactory,
            IExceptionLogger exceptionLogger)
        {
            this.navigationSettingsAdapter = navigationSettingsAdapter;
            this.zentaNorAdapter = zentaNorAdapter;
            this.userSettingsAdapter = userSettingsAdapter;
            this.viewModelFactory = viewModelFactory;
            this.exceptionLogger = exceptionLogger;

            // These assignments happen before any subscription exists, so they only load state and
            // do not write to the adapter yet.
            WEPPOpenNavigation = navigationSettingsAdapter.WeppOpenNavigation;
            WEPPSaveNavigation = navigationSettingsAdapter.WeppSaveNavigation;
            OutlookAttachNavigation = navigationSettingsAdapter.OutlookAttachNavigation;
            OutlookSaveNavigation = navigationSettingsAdapter.OutlookSaveNavigation;
            OutlookSendAndFileNavigation = navigationSettingsAdapter.OutlookSendAndFileNavigation;
            // The cabinet lookup is synchronous, so the constructor does not return until every
            // repository has been queried or loading has failed.
            Cabinets = FillUserCabinets();
            IsCabinetsListExists = Cabinets.Any();
            // If the stored cabinet id is not in the list, SelectedCabinet stays null and the
            // stored id is left unchanged.
            SelectedCabinet = Cabinets.FirstOrDefault(cabinet => cabinet.Id == navigationSettingsAdapter.WorkspacesNavigationCabinet);

            // Runs last because WhenAnyValue emits the current value on subscribe. Each adapter
            // setting is therefore written back once with the value just read, and the derived
            // flags start from the loaded state.
            InitializeSubscriptions();
        }
        public LocationNavigationSettings WEPPOpenNavigation { get { return wEPPOpenNavigation; } set { this.RaiseAndSetIfChanged(ref wEPPOpenNavigation, value); } }
        public LocationNavigationSettings WEPPSaveNavigation { get { return wEPPSaveNavigation; } set { this.RaiseAndSetIfChanged(ref wEPPSaveNavigation, value); } }
        public LocationNavigationSettings OutlookAttachNavigation { get { return outlookAttachNavigation; } set { this.RaiseAndSetIfChanged(ref outlookAttachNavigation, value); } }
        public LocationNavigationSettings OutlookSaveNavigation { get { return outlookSaveNavigation; } set { this.RaiseAndSetIfChanged(ref outlookSaveNavigation, value); } }
        public LocationNavigationSettings OutlookSendAndFileNavigation { get { return outlookSendAndFileNavigation; } set { this.RaiseAndSetIfChanged(ref outlookSendAndFileNavigation, value); } }

        /// <summary>
        /// These read through to the adapter on every get and raise no change notification here.
        /// AreWorkspaceWordingsDisabled re-reads them only when one of its three observed values
        /// changes.
        /// </summary>
        public bool IsWEPPOpenNavigationLocationsEnabled => navigationSettingsAdapter.IsWeppOpenNavigationLocationsEnabled;
        public bool IsWEPPSaveNavigationLocationsEnabled => navigationSettingsAdapter.IsWeppSaveNavigationLocationsEnabled;
        public bool IsOutlookAttachNavigationLocationsEnabled => navigationSettingsAdapter.IsOutlookAttachNavigationLocationsEnabled;
        public bool IsOutlookSaveNavigationLocationsEnabled => navigationSettingsAdapter.IsOutlookSaveNavigationLocationsEnabled;
        public bool IsOutlookSendAndFileNavigationLocationsEnabled => navigationSettingsAdapter.IsOutlookSendAndFileEnabled;

        public ItemViewModel SelectedCabinet { get { return selectedCabinet; } set { this.RaiseAndSetIfChanged(ref selectedCabinet, value); } }
        public List<ItemViewModel> Cabinets { get { return cabinets; } set { this.RaiseAndSetIfChanged(ref cabinets, value); } }
        public bool IsCabinetsListExists { get { return isCabinetsListExists; } set { this.RaiseAndSetIfChanged(ref isCabinetsListExists, value); } }
        public bool IsCabinetDropdownEnabled => isCabinetDropdownEnabled.Value;
        public NavigationSettingsAdapter NavigationSettingsAdapter => navigationSettingsAdapter;

        public bool IsWordExcelPowerPointAdobeComboboxItemSelected
        {
            get => isWordExcelPowerPointAdobeComboboxItemSelected;
            set => this.RaiseAndSetIfChanged(ref isWordExcelPowerPointAdobeComboboxItemSelected, value);
        }

        public bool IsOutlookComboboxItemSelected
        {
            get => isOutlookComboboxItemSelected;
            set => this.RaiseAndSetIfChanged(ref isOutlookComboboxItemSelected, value);
        }

        public bool AreWorkspaceWordingsDisabled => areWorkspaceWordingsDisabled.Value;

        private void InitializeSubscriptions()
        {
            // The null filter keeps an unmatched or cleared selection from overwriting the
            // adapter's cabinet id.
            this.WhenAnyValue(vm => vm.SelectedCabinet)
                .Where(cabinet => cabinet != null)
                .SubscribeUISafe(cabinet => { navigationSettingsAdapter.WorkspacesNavigationCabinet = cabinet.Id; },
                    exceptionLogger);

            // Each location setting is an enum, so no null filter is needed; every change,
            // including the initial emission, is copied to the adapter.
            this.WhenAnyValue(vm => vm.WEPPOpenNavigation)
                .Subscribe(openSetting => { navigationSettingsAdapter.WeppOpenNavigation = openSetting; });

            this.WhenAnyValue(vm => vm.WEPPSaveNavigation)
                .Subscribe(openSetting => { navigationSettingsAdapter.WeppSaveNavigation = openSetting; });


            this.WhenAnyValue(vm => vm.OutlookAttachNavigation)
                .Subscribe(openSetting => { navigationSettingsAdapter.OutlookAttachNavigation = openSetting; });

            this.WhenAnyValue(vm => vm.OutlookSaveNavigation)
                .Subscribe(openSetting => { navigationSettingsAdapter.OutlookSaveNavigation = openSetting; });

            this.WhenAnyValue(vm => vm.OutlookSendAndFileNavigation)
                .Subscribe(openSetting => { navigationSettingsAdapter.OutlookSendAndFileNavigation = openSetting; });

            // The dropdown is enabled when cabinet navigation is enabled in the adapter and the
            // selected application group has at least one cabinet-related setting. For example,
            // with the Word/Excel/PowerPoint/Adobe group selected, WEPPOpenNavigation set to
            // OpenToWorkspaceCabinet and the adapter flag true, the result is true. With only the
            // Outlook group selected and none of the attach, save or send-and-file settings
            // cabinet-related, it is false. The && inside each group binds before the ||, and the
            // final && applies to both groups.
            isCabinetDropdownEnabled = this.WhenAnyValue(
                    vm => vm.WEPPOpenNavigation,
                    vm => vm.WEPPSaveNavigation,
                    vm => vm.OutlookAttachNavigation,
                    vm => vm.OutlookSaveNavigation,
                    vm => vm.navigationSettingsAdapter.IsWorkspacesNavigationCabinetEnabled,
                    vm => vm.OutlookSendAndFileNavigation,
                    vm => vm.IsWordExcelPowerPointAdobeComboboxItemSelected,
                    vm => vm.IsOutlookComboboxItemSelected,
                    (openSetting, saveSetting, attachSetting, outlookSaveSetting, isNavigationCabinetEnabled,
                            sendAndFileSettings, wordExcelPpSettings,
                            outlookSettings) =>
                        (wordExcelPpSettings && new[]
                             {
                                 openSetting,
                                 saveSetting
                             }.Any(s => CABINET_RELATED_NAVIGATION_SETTINGS.Contains(s)) ||
                         outlookSettings && new[]
                             {
                                 attachSetting,
                                 outlookSaveSetting,
                                 sendAndFileSettings
                             }.Any(s => CABINET_RELATED_NAVIGATION_SETTINGS.Contains(s))) &&
                        isNavigationCabinetEnabled)
                .ToProperty(this, v => v.IsCabinetDropdownEnabled,
                            scheduler: RxApp.MainThreadScheduler);

            // The result is true when the cabinet list is empty. It is also true when the selected
            // application group has every one of its location flags off. For example, with the
            // Outlook group selected and attach, save and send-and-file locations all disabled,
            // the result is true even if cabinets exist.
            areWorkspaceWordingsDisabled = this.WhenAnyValue(
                    vm => vm.Cabinets,
                    vm => vm.IsWordExcelPowerPointAdobeComboboxItemSelected,
                    vm => vm.IsOutlookComboboxItemSelected,
                    (currentCabinets,
                            wordExcelPpSettingsSelected, outlookSettingsSelected) =>
                        (currentCabinets
                            .NullCheck(cabinets => !cabinets.Any(), true) || (wordExcelPpSettingsSelected &&
                         !IsWEPPOpenNavigationLocationsEnabled && !IsWEPPSaveNavigationLocationsEnabled) ||
                         (outlookSettingsSelected && !IsOutlookAttachNavigationLocationsEnabled &&
                          !IsOutlookSaveNavigationLocationsEnabled && !IsOutlookSendAndFileNavigationLocationsEnabled)))
                .ToProperty(this, v => v.AreWorkspaceWordingsDisabled,
                            scheduler: RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Gathers every cabinet across all repositories in one flat list. Items whose type is not
        /// StorageItemType.Cabinet are dropped. Each remaining item is wrapped by
        /// CreateNavigationItem with a null second argument, and the result is ordered by Name.
        /// </summary>
        private List<ItemViewModel> FillUserCabinets()
        {
            try
            {
                //get all repositories
                return zentaNorAdapter.GetRepositories().ContinueWith(repositories =>
                                                                              //get array of all cabinet for each repository
                                                                              repositories.SelectMany(
                                                                                              repository =>
                                                                                                  zentaNorAdapter.
                                                                                                      GetCabinets(repository.Id).Result).
                                                                                          //select specific cabinet
                                                                                          Where(cabinet =>
                                                                                                    cabinet.ItemType ==
                                                                                                    StorageItemType.Cabinet)
                                                                                          //create view  models for selected cabinets
                                                                                          .Select(cabinet =>
                                                                                                      viewModelFactory.
                                                                                                          CreateNavigationItem(
                                                                                                              cabinet, null))).
                                          Result.OrderBy(vm => vm.Name).ToList();
            }
            catch (Exception ex)
            {
                // Any failure from the repository or cabinet calls lands here, whether it comes
                // from GetRepositories, any GetCabinets call or view model creation.
                exceptionLogger.Log(ex, true, false);

                // An empty list lets the constructor finish, leaving IsCabinetsListExists false
                // and SelectedCabinet null.
                return new List<ItemViewModel>();
            }
        }
    }
}
