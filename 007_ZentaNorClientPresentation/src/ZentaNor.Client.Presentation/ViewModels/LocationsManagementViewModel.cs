/*
 * Keeps a selectable navigation tree and a list of selected locations in step, and checks the list
 * before the e-mails are saved. Checking a tree item adds it to the list, and removing a location
 * from the tree passes through the list's remove command, which also unchecks it in the tree.
 * LoadProfileGroupingData and LoadNavigationTree prepare both panels before use. Before saving, a
 * caller can wait on ObserveApplyingAttributesForLocations until no location is still loading its
 * attributes, then call ValidateSelectedLocations, which stops at the first location that fails
 * and brings it into view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The locations panel of the e-mail save, send-and-file and multiple-container dialogs: a navigation tree whose checked
    /// items are the selected locations, listed beside it with their profile attributes.
    /// </summary>
    public class LocationsManagementViewModel : ViewModelReactiveObject
    {
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter;
        private readonly IPromptIfEmptyHelper promptIfEmptyHelper;
        private readonly IExceptionLogger exceptionLogger;
        private GridLength locationPanelSplitterPosition;
        private bool isSearchVisible;
        private bool isSaveConfirmationMessageVisible;

        public LocationsManagementViewModel(
            NavigationSelectableTreeViewModel navigationSelectableTreeViewModel,
            SelectedLocationsViewModel selectedLocationsViewModel,
            IEchoingServiceAdapter echoingServiceAdapter,
            INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter,
            IPromptIfEmptyHelper promptIfEmptyHelper,
            IExceptionLogger exceptionLogger)
        {
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.ndProfileAttributesGroupAdapter = ndProfileAttributesGroupAdapter;
            this.promptIfEmptyHelper = promptIfEmptyHelper;
            this.exceptionLogger = exceptionLogger;
            // Both child view models are registered for disposal with this one, and the
            // subscriptions below reach into both.
            NavigationSelectableTreeViewModel = navigationSelectableTreeViewModel.DisposeWith(this);
            SelectedLocationsViewModel = selectedLocationsViewModel.DisposeWith(this);

            // A checked tree item arrives as an item-and-flag pair and is added to the list with
            // that flag; OfType drops any other payload. A new selection also hides the save
            // confirmation message.
            NavigationSelectableTreeViewModel.AddLocationCommand
                .OfType<Tuple<ItemViewModel, bool>>()
                .SubscribeUISafe(location =>
                {
                    IsSaveConfirmationMessageVisible = false;
                    SelectedLocationsViewModel.AddLocation(location.Item1, location.Item2);
                }, exceptionLogger)
                .DisposeWith(this);

            // A removal in the tree is forwarded only when its id matches a listed location, so
            // the list's remove command runs only for locations that are actually listed.
            NavigationSelectableTreeViewModel.RemoveLocationCommand
                .Where(locationId => SelectedLocationsViewModel.SelectedLocations.Any(location => location.Location.Id.AreIdsEqual(locationId as string)))
                .SubscribeUISafe(locationId => SelectedLocationsViewModel.RemoveLocationCommand.Execute(locationId), exceptionLogger)
                .DisposeWith(this);

            // A location taken off the list is unchecked in the tree as well.
            SelectedLocationsViewModel.RemoveLocationCommand
                .Select(locationId => locationId as string)
                .Where(locationId => NavigationSelectableTreeViewModel.CheckedItems.Any(item => item.Id.AreIdsEqual(locationId)))
                .SubscribeUISafe(locationId => NavigationSelectableTreeViewModel.UncheckItems(locationId), exceptionLogger)
                .DisposeWith(this);

            // The parameter is the visibility to set; a parameter that is not a bool, null
            // included, shows the message.
            ShowSaveConfirmationMessageCommand = ReactiveCommand.Create();
            ShowSaveConfirmationMessageCommand
                .SubscribeUISafe(isVisible => IsSaveConfirmationMessageVisible = isVisible as bool? ?? true, exceptionLogger)
                .DisposeWith(this);
        }

        public NavigationSelectableTreeViewModel NavigationSelectableTreeViewModel { get; }

        public SelectedLocationsViewModel SelectedLocationsViewModel { get; }

        /// <summary>Gets the locations the profile attributes are applied to when the e-mails are saved.</summary>
        public IEnumerable<OutlookLocationViewModel> LocationsToApply => SelectedLocationsViewModel.SelectedLocations;

        public GridLength LocationPanelSplitterPosition
        {
            get => locationPanelSplitterPosition;
            set => this.RaiseAndSetIfChanged(ref locationPanelSplitterPosition, value);
        }

        public bool IsSearchVisible
        {
            get => isSearchVisible;
            set => this.RaiseAndSetIfChanged(ref isSearchVisible, value);
        }

        public bool IsSaveConfirmationMessageVisible
        {
            get => isSaveConfirmationMessageVisible;
            set => this.RaiseAndSetIfChanged(ref isSaveConfirmationMessageVisible, value);
        }

        public IReactiveCommand<object> ShowSaveConfirmationMessageCommand { get; }

        public void LoadProfileGroupingData()
        {
            // ShowGroupedAttributes follows the adapter on every call, so an earlier true is
            // cleared when profile groups are no longer configured.
            SelectedLocationsViewModel.ShowGroupedAttributes = ndProfileAttributesGroupAdapter.IsProfileGroupsConfigured();
        }

        public void LoadNavigationTree(SuggestedLocationsLoadingData suggestedLocationsLoadingData, bool isItSendAndFileDialog,
            RecentLocationStorageInfo initialSuggestiveLocation, bool shouldPreApplyPrivateAccessTemplate)
        {
            // A null loading data gives the list an empty instance, while the tree then gets a
            // null e-mail address.
            SelectedLocationsViewModel.SuggestedLocationsLoadingData = suggestedLocationsLoadingData ?? new SuggestedLocationsLoadingData();
            SelectedLocationsViewModel.ShouldPreApplyPrivateAccessTemplate = shouldPreApplyPrivateAccessTemplate;

            // The navigation settings are read anew on each call; the dialog kind picks the
            // send-and-file or the save navigation from them.
            var settings = NavigationSettingsHelper.GetNavigationSettings(echoingServiceAdapter, exceptionLogger);
            NavigationSelectableTreeViewModel.LoadNavigationItems(
                isItSendAndFileDialog ? settings.OutlookSendAndFileNavigation : settings.OutlookSaveNavigation,
                suggestedLocationsLoadingData?.EmailAddress,
                settings.WorkspacesNavigationCabinet,
                initialSuggestiveLocation);
        }

        /// <summary>Tells true once no selected location is loading its profile attributes any more.</summary>
        public IObservable<bool> ObserveApplyingAttributesForLocations()
        {
            // The loading locations are copied with ToList, so the emptiness check and the merge
            // below work on the same locations.
            var loadingLocations = LocationsToApply.Where(location => location.AreProfileAttributesLoading).ToList();
            if (!loadingLocations.Any())
            {
                return Observable.Return(true);
            }

            // Each loading location's applied-attributes stream is merged, and ToList waits until
            // all of them complete before one true is emitted on the UI scheduler. For example,
            // with two loading locations, true comes only after both finish. An error in any
            // stream is passed on instead of true, and a stream that never completes means nothing
            // is emitted.
            return loadingLocations.Select(location => location.GetAppliedAttributesObservable())
                .Merge()
                .ToList()
                .Select(_ => true)
                .ObserveOn(RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// The checks run in order and stop at the first failure. The error check comes first and
        /// ignores DoNotLoadProfileAttrs, so a location with an error fails even when attributes
        /// are not loaded.
        /// </summary>
        public bool ValidateSelectedLocations(bool showPromptIfEmptyConfirmation)
        {
            var locations = SelectedLocationsViewModel.SelectedLocations.ToList();

            var locationWithError = locations.FirstOrDefault(location => location.HasError);
            if (locationWithError != null)
            {
                locationWithError.BringIntoView = true;
                return false;
            }

            // Without loaded profile attributes there is nothing left to validate, so the
            // prompt-if-empty step is skipped as well.
            if (SelectedLocationsViewModel.DoNotLoadProfileAttrs)
            {
                return true;
            }

            var invalidLocation = locations.FirstOrDefault(location => !location.ValidateProfileAttributes(true));
            if (invalidLocation != null)
            {
                ProfileAttributesHelper.SetFocusToFirstInvalidProfile(invalidLocation.ProfileAttributes);
                invalidLocation.BringIntoView = true;
                return false;
            }

            // Each location is mapped to its attribute models, or to none when it has no
            // attributes. Validation fails here only when the helper does not return true and also
            // names at least one location; a false result that names no location still passes.
            if (showPromptIfEmptyConfirmation
                && promptIfEmptyHelper.CheckAndPromptMultipleLocations(
                    locations.ToDictionary(location => location, location => location.ProfileAttributes?.Select(attribute => attribute.Model) ?? Enumerable.Empty<ProfileAttribute>()),
                    out var promptIfEmptyLocations) != true
                && promptIfEmptyLocations?.Any() == true)
            {
                var firstLocation = promptIfEmptyLocations.First();
                ProfileAttributesHelper.SetFocusToFirstInvalidProfile(firstLocation.ProfileAttributes);
                firstLocation.BringIntoView = true;
                return false;
            }

            return true;
        }
    }
}
