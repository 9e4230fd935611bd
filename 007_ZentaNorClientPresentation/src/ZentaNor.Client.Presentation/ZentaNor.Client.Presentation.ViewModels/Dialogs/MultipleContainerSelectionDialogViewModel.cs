/*
 * Drives a dialog where the user picks one or more storage locations, handing the tree, search and
 * selection lists to a LocationsManagementViewModel. The constructor ties the Accept button's
 * enabled state to the selected-location count and connects four commands to private handlers.
 * Initialize is expected to run before the view loads, because OnViewLoaded reads the navigation
 * mode and cabinet that Initialize sets. Initialize also sets the captions and restores the saved
 * size and splitter position. Accepting validates the selection, stores it in SelectedLocations,
 * records each location as recent, saves the layout and closes with true. Closing saves the layout
 * and closes with false.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Dal;
using ZentaNor.Client.COM.Enums;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ReactiveUI;
using SimpleInjector;
using LocationNavigationSettings = ZentaNor.Client.Common.Contracts.Enums.LocationNavigationSettings;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// Class to handle view model for 'Select Container' dialog.
    /// </summary>
    public class MultipleContainerSelectionDialogViewModel : DialogReactiveObject
    {
        private string mainButtonCaption;
        private string title;
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IUserSettingsAdapter userSettingsAdapter;
        private readonly NavigationSettingsAdapter navigationSettingsAdapter;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Backing field for LocationsManagementViewModel; the constructor stores the injected
        /// instance in it.
        /// </summary>
        private LocationsManagementViewModel locationManagementViewModel;
        private bool isAcceptButtonEnabled;
        /// <summary>
        /// True only when the caller of Initialize passed a non-empty cabinet id; it makes
        /// OnViewLoaded use SelectCabinet mode.
        /// </summary>
        private bool isCabinetToNavigateSpecified;
        /// <summary>
        /// Cabinet opened when the view loads. Initialize either keeps the caller's id, replaces it
        /// with the workspaces cabinet from navigation settings, or clears it to null.
        /// </summary>
        private string cabinetToNavigateId;
        /// <summary>
        /// Navigation mode used on load when no cabinet was passed in; each Initialize call first
        /// resets it to SelectCabinet.
        /// </summary>
        private LocationNavigationSettings navigateTo = LocationNavigationSettings.SelectCabinet;

        /// <summary>
        /// Initializes a new instance of the <see cref="MultipleContainerSelectionDialogViewModel"/> class.
        /// </summary>
        public MultipleContainerSelectionDialogViewModel(IExceptionLogger exceptionLogger, INdFileExplorerAdapter ndFileExplorerAdapter, LocationsManagementViewModel locationManagementViewModel,
           IUserSettingsAdapter userSettingsAdapter, NavigationSettingsAdapter navigationSettingsAdapter)
        {
            this.userSettingsAdapter = userSettingsAdapter;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            LocationsManagementViewModel = locationManagementViewModel;
            this.navigationSettingsAdapter = navigationSettingsAdapter;
            this.exceptionLogger = exceptionLogger;

            // Accept is enabled only while at least one location is selected. The subscription is
            // made on the instance passed here, so assigning a different
            // LocationsManagementViewModel later does not move it.
            LocationsManagementViewModel.SelectedLocationsViewModel.SelectedLocations.WhenAnyValue(vm => vm.Count)
                                        .SubscribeSafe(count => IsAcceptButtonEnabled = count != 0,
                                                       exceptionLogger);

            // Each command only forwards to its handler, with the exception logger passed to
            // SubscribeSafe.
            AcceptCommand = ReactiveCommand.Create();
            AcceptCommand.SubscribeSafe(_ => OnAcceptCommand(), exceptionLogger)
                         .DisposeWith(this);

            CloseCommand = ReactiveCommand.Create();
            CloseCommand.SubscribeSafe(_ => OnCloseCommand(), exceptionLogger)
                        .DisposeWith(this);

            SaveWindowPropertiesCommand = ReactiveCommand.Create();
            SaveWindowPropertiesCommand.SubscribeSafe(_ => SaveWindowProperties(), exceptionLogger).DisposeWith(this);

            ViewLoaded = ReactiveCommand.Create();
            ViewLoaded.SubscribeSafe(_ => OnViewLoaded(), exceptionLogger)
                        .DisposeWith(this);
        }

        /// <summary>
        /// Initializes the specified initial metadata.
        /// </summary>
        /// <param name="initialMetaData">The initial meta-data.</param>
        /// <param name="cabinetToNavigateId">The cabinet to navigate identifier.</param>
        /// <param name="notSelectableContainers">The list of not selectable container types.</param>
        /// <param name="filterByCabinets">The list of cabinets.</param>
        /// <param name="getCabinetProfileAttributes">If set to <c>true</c> then the current profile attributes for
        /// the selected cabinets are loaded.</param>
        /// <param name="title">The title of the dialog.</param>
        /// <param name="mainButtonCaption">The caption for the main dialog button.</param>
        public void Initialize(NdDirectoryMetadata initialMetaData, 
                               string cabinetToNavigateId,
                               IIntegerCollection notSelectableContainers, 
                               IStringCollection filterByCabinets,
                               bool getCabinetProfileAttributes = false,
                               string title = "Select locations",
                               string mainButtonCaption = "OK")
        {
            // The parameter defaults apply only when the caller omits them, so resource text is
            // used only when a caller passes a null, empty or whitespace title or caption.
            this.Title = string.IsNullOrWhiteSpace(title)
                             ? Resources.SelectLocationsDialogTitle
                             : title;
            this.MainButtonCaption = string.IsNullOrWhiteSpace(mainButtonCaption)
                                         ? Resources.OKButtonCaption
                                         : mainButtonCaption;
            // Cabinet is added to the caller's own collection, so cabinets are never selectable:
            // passing [Library] leaves [Library, Cabinet] in it.
            notSelectableContainers.Add((int)ContainerType.Cabinet);
            this.cabinetToNavigateId = cabinetToNavigateId;
            // Null or "" both mean that no cabinet was given.
            this.isCabinetToNavigateSpecified = !string.IsNullOrEmpty(cabinetToNavigateId);
            this.navigateTo = LocationNavigationSettings.SelectCabinet;
            // Saved dialog layout, read here and applied to Width, Height and SplitterPosition
            // below.
            var dialogParameters = userSettingsAdapter.LoadMultipleContainerSelectionDialogViewProperties();
            // Without an explicit cabinet, the Outlook save navigation setting picks the mode and
            // the cabinet.
            if (!this.isCabinetToNavigateSpecified)
            {
                // SelectAll and SelectWorkspaces both open the full cabinet list without any
                // cabinet id.
                if (this.navigationSettingsAdapter.OutlookSaveNavigation == LocationNavigationSettings.SelectAll ||
                    this.navigationSettingsAdapter.OutlookSaveNavigation == LocationNavigationSettings.SelectWorkspaces)
                {
                    this.navigateTo = LocationNavigationSettings.SelectAllCabinets;
                    this.cabinetToNavigateId = null;
                }
                else if (this.navigationSettingsAdapter.OutlookSaveNavigation == LocationNavigationSettings.SelectMyWorkspaces ||
                         this.navigationSettingsAdapter.OutlookSaveNavigation == LocationNavigationSettings.SelectOtherWorkspaces)
                {
                    // For SelectMyWorkspaces or SelectOtherWorkspaces the cabinet comes from the
                    // workspaces setting, and the flag stays false so that OnViewLoaded passes
                    // this mode rather than SelectCabinet. Example: a setting of
                    // SelectOtherWorkspaces leads to LoadNavigationItems(SelectOtherWorkspaces,
                    // null, WorkspacesNavigationCabinet).
                    this.cabinetToNavigateId = this.navigationSettingsAdapter.WorkspacesNavigationCabinet;
                    this.navigateTo = this.navigationSettingsAdapter.OutlookSaveNavigation == LocationNavigationSettings.SelectMyWorkspaces
                                          ? LocationNavigationSettings.SelectMyWorkspaces
                                          : LocationNavigationSettings.SelectOtherWorkspaces;
                    this.isCabinetToNavigateSpecified = false;
                }
                else
                {
                    // Any other setting is passed on unchanged as the mode, with no cabinet.
                    this.navigateTo = this.navigationSettingsAdapter.OutlookSaveNavigation;
                    this.cabinetToNavigateId = null;
                }
            }

            Width = dialogParameters.NullCheck(p => p.Width);
            Height = dialogParameters.NullCheck(p => p.Height);
            SplitterPosition = dialogParameters.NullCheck(p => p.SplitterPosition);

            LocationsManagementViewModel.LoadProfileGroupingData();
            // A stored splitter position whose absolute value is below 0.001 counts as unset. A
            // stored 0 gives the default OutlookSaveDialogDefault position, while 250 gives a
            // GridLength of 250.
            this.LocationsManagementViewModel.LocationPanelSplitterPosition = new System.Windows.GridLength(Math.Abs(this.SplitterPosition) < 0.001
                                                                                                                    ? DialogVisualParameters.OutlookSaveDialogDefault.SplitterPosition
                                                                                                                    : this.SplitterPosition);
            // Not-selectable container codes are converted into storage item types that the
            // navigation tree does not show.
            this.LocationsManagementViewModel.NavigationSelectableTreeViewModel.NotShownContainers = IntegerCollectionToStorageItemTypeList(notSelectableContainers);
            this.LocationsManagementViewModel.IsSearchVisible = true;
            // Profile attributes of the selected cabinets are loaded only when the caller asked
            // for them.
            this.LocationsManagementViewModel.SelectedLocationsViewModel.DoNotLoadProfileAttrs = !getCabinetProfileAttributes;
            this.LocationsManagementViewModel.SelectedLocationsViewModel.IsForNewDocument = false;
            this.LocationsManagementViewModel.SelectedLocationsViewModel.SuggestedLocationsLoadingData = new SuggestedLocationsLoadingData();
        }


        /// <summary>
        /// If validation fails, the dialog stays open and nothing is stored, saved or recorded.
        /// </summary>
        protected void OnAcceptCommand()
        {
            if (LocationsManagementViewModel.ValidateSelectedLocations(true))
            {
                // SelectedLocations now refers to the same list the selection panel holds, not to
                // a copy.
                SelectedLocations = LocationsManagementViewModel.SelectedLocationsViewModel.SelectedLocations;

                foreach (var model in this.SelectedLocations)
                {
                    // Each selected directory is recorded as a recent location, with its id,
                    // identifier, name, item type and location path.
                    ndFileExplorerAdapter.UpdateRecentLocation(new RecentLocationStorageInfo(model.Model.SelectedDirectoryModel.Id, 
                        model.Model.SelectedDirectoryModel.Identifier, model.Model.SelectedDirectoryModel.Name, (int)model.Model.SelectedDirectoryModel.ItemType, model.Model.LocationPath, null));
                }

                // The layout is saved before closing so that the next Initialize restores it;
                // passing true to the close command marks the dialog as accepted.
                userSettingsAdapter.SaveMultipleContainerSelectionViewProperties(new MultipleContainerSelectionDialogVisualParameters(Width, Height, LocationsManagementViewModel.LocationPanelSplitterPosition.Value));
                CloseDialogCommand.Execute(true);
            }
        }

        /// <summary>
        /// Runs when the ViewLoaded command fires. If Initialize received a cabinet id, the tree
        /// opens in SelectCabinet mode on that cabinet. Otherwise it opens in navigateTo mode, and
        /// the cabinet id may be null.
        /// </summary>
        private void OnViewLoaded()
        {
            this.LocationsManagementViewModel.NavigationSelectableTreeViewModel.LoadNavigationItems(
                this.isCabinetToNavigateSpecified
                                                ? LocationNavigationSettings.SelectCabinet
                                                : this.navigateTo,
                                            null,
                                            this.cabinetToNavigateId);
        }

        /// <summary>
        /// Saves the layout just as accepting does, then closes with false. SelectedLocations is
        /// not touched, so it keeps any earlier value, or null if Accept never succeeded.
        /// </summary>
        private void OnCloseCommand()
        {
            userSettingsAdapter.SaveMultipleContainerSelectionViewProperties(new MultipleContainerSelectionDialogVisualParameters(Width, Height, LocationsManagementViewModel.LocationPanelSplitterPosition.Value));
            CloseDialogCommand.Execute(false);
        }

        /// <summary>
        /// Lets the view save the current size and splitter position without closing the dialog.
        /// </summary>
        private void SaveWindowProperties()
        {
            this.userSettingsAdapter.SaveMultipleContainerSelectionViewProperties(new MultipleContainerSelectionDialogVisualParameters(Width, Height, this.LocationsManagementViewModel.LocationPanelSplitterPosition.Value));
        }
        
        /// <summary>
        /// Copies entries in order and skips null, empty and whitespace-only ones: ["a", " ", "b"]
        /// gives ["a", "b"].
        /// </summary>
        private IList<string> StringCollectionToList(IStringCollection collection)
        {
            var list = new List<string>();

            for (var i = 0; i < collection.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(collection[i]))
                {
                    list.Add(collection[i]);
                }
            }

            return list;
        }

        /// <summary>
        /// Maps container codes to storage item types. Empty input gives null instead of an empty
        /// list; codes not named in the switch are dropped, and duplicate codes give duplicate
        /// entries.
        /// </summary>
        private IList<StorageItemType> IntegerCollectionToStorageItemTypeList(IIntegerCollection collection)
        {
            if (collection.Count == 0)
            {
                return null;
            }

            var list = new List<StorageItemType>();

            for (var i = 0; i < collection.Count; i++)
            {
                switch ((ContainerType)collection[i])
                {
                    case ContainerType.Cabinet:
                        list.Add(StorageItemType.Cabinet);
                        break;
                    case ContainerType.Favorites:
                        list.Add(StorageItemType.Favorites);
                        break;
                    case ContainerType.MyDocuments:
                        list.Add(StorageItemType.MyDocuments);
                        break;
                    // A single Workspace code expands into three workspace types: [Cabinet,
                    // Workspace] gives [Cabinet, PersonalWorkspace, GlobalWorkspace, Workspace].
                    case ContainerType.Workspace:
                        list.Add(StorageItemType.PersonalWorkspace);
                        list.Add(StorageItemType.GlobalWorkspace);
                        list.Add(StorageItemType.Workspace);
                        break;
                    case ContainerType.Library:
                        list.Add(StorageItemType.Library);
                        break;
                    case ContainerType.Department:
                        list.Add(StorageItemType.Department);
                        break;
                }

            }

            return list;
        }

        /// <summary>
        /// Gets the main button caption.
        /// </summary>
        /// <value>
        /// The main button caption.
        /// </value>
        public string MainButtonCaption
        {
            get { return mainButtonCaption; }
            set { this.RaiseAndSetIfChanged(ref mainButtonCaption, value); }
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            get { return title; }
            set { this.RaiseAndSetIfChanged(ref title, value); }
        }

        /// <summary>
        /// Gets or sets the width of the location panel.
        /// </summary>
        /// <value>
        /// The width of the location panel.
        /// </value>
        public double SplitterPosition { get; private set; }

        /// <summary>
        /// Gets or sets the DropLocations management view model.
        /// </summary>
        /// <value>
        /// The DropLocations management view model.
        /// </value>
        public LocationsManagementViewModel LocationsManagementViewModel
        {
            get { return locationManagementViewModel;  }
            // The setter raises no change notification and does not rewire the Accept-enabled
            // subscription made in the constructor.
            set { this.locationManagementViewModel = value; }
        }

        /// <summary>
        /// Gets or sets value, indicating whether the dialog should allow to close with positive result.
        /// </summary>
        /// <value>
        /// The value, indicating whether the dialog should allow to close with positive result.
        /// </value>
        public bool IsAcceptButtonEnabled
        {
            // Written by the selected-count subscription made in the constructor; true means the
            // count is nonzero.
            get { return isAcceptButtonEnabled; }
            set { this.RaiseAndSetIfChanged(ref isAcceptButtonEnabled, value); }
        }

        /// <summary>
        /// Gets the ok command.
        /// </summary>
        /// <value>
        /// The ok command.
        /// </value>
        public IReactiveCommand<object> AcceptCommand { get; private set; }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public IReactiveCommand<object> CloseCommand { get; private set; }

        /// <summary>
        /// Gets the save window settings command.
        /// </summary>
        /// <value>
        /// The save window settings command.
        /// </value>
        public IReactiveCommand<object> SaveWindowPropertiesCommand { get; private set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public int Width { get; set; }
        
        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public int Height { get; set; }

        /// <summary>
        /// Gets or sets the selected locations.
        /// </summary>
        /// <value>
        /// The selected locations.
        /// </value>
        public ReactiveList<OutlookLocationViewModel> SelectedLocations { get; set; }

        /// <summary>
        /// Gets or sets the view loaded command.
        /// </summary>
        /// <value>
        /// The view loaded command.
        /// </value>
        public IReactiveCommand<object> ViewLoaded { get; set; }
    }
}
