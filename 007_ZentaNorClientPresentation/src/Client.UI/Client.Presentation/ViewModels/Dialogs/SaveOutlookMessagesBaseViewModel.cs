/*
 * Base for dialogs that save messages into locations chosen through a
 * LocationsManagementViewModel. Initialize stores the loading options and creates the ViewLoaded
 * and ViewUnloaded commands, so it has to run before the view raises either one. When the view
 * loads, profile grouping data is loaded first and then the navigation tree, using those options.
 * Subclasses supply the visual parameters, the unload handling and the save itself. OnSave calls
 * the save only once every location has finished loading and applying its profile attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Infrastructure;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public abstract class SaveOutlookMessagesBaseViewModel : DialogReactiveObject
    {
        private readonly IExceptionLogger _exceptionLogger;
        private SuggestedLocationsLoadingData _suggestedLocationsLoadingData;
        private RecentLocationStorageInfo _initialSuggestiveLocation;
        private bool _shouldPreApplyPrivateAccessTemplate;
        private bool _isItSendAndFileDialog;

        public LocationsManagementViewModel LocationsManagementViewModel { get; private set; }
        /// <summary>
        /// Static with a protected setter, so subclasses can assign it and a single value is shared
        /// by every instance.
        /// </summary>
        public static DialogVisualParameters DialogVisualParameters { get; protected set; }
        public RecentLocationStorageInfo InitialSuggestiveLocation => _initialSuggestiveLocation;
        public IReactiveCommand<object> ViewLoaded { get; private set; }
        public IReactiveCommand<object> ViewUnloaded { get; private set; }

        public SaveOutlookMessagesBaseViewModel(IExceptionLogger exceptionLogger, LocationsManagementViewModel locationsManagementViewModel)
        {
            _exceptionLogger = exceptionLogger;
            LocationsManagementViewModel = locationsManagementViewModel;
            // Repository and repository-root nodes are kept out of the selectable tree this dialog
            // shows.
            LocationsManagementViewModel.NavigationSelectableTreeViewModel.NotShownContainers = new List<StorageItemType>() { StorageItemType.Repository, StorageItemType.RepositoryRoot };
        }

        public void Initialize(SuggestedLocationsLoadingData suggestedLocationsLoadingData, RecentLocationStorageInfo initialSuggestiveLocation = null, bool shouldPreApplyPrivateAccessTemplate = false, bool isItSendAndFileDialog = false)
        {
            _suggestedLocationsLoadingData = suggestedLocationsLoadingData;
            _initialSuggestiveLocation = initialSuggestiveLocation;
            _shouldPreApplyPrivateAccessTemplate = shouldPreApplyPrivateAccessTemplate;
            _isItSendAndFileDialog = isItSendAndFileDialog;
            // The commands are created here and not in the constructor, so both stay null until
            // Initialize runs. Their subscriptions are disposed with this object, and exceptions
            // from the handlers go to the logger.
            ViewLoaded = ReactiveCommand.Create();
            ViewLoaded.SubscribeSafe(_ => OnViewLoaded(), _exceptionLogger)
                      .DisposeWith(this);
            ViewUnloaded = ReactiveCommand.Create();
            ViewUnloaded.SubscribeSafe(_ => OnViewUnloaded(), _exceptionLogger)
                        .DisposeWith(this);
        }

        protected abstract void InitializeVisualParameters();
        protected abstract bool ValidateDataAndExecuteSave();

        /// <summary>
        /// Returns false at once while any location is still loading its profile attributes.
        /// Otherwise it waits for the attributes to be applied. Because &amp;&amp; short-circuits,
        /// ValidateDataAndExecuteSave runs only when that step reports true, and its result is the
        /// value emitted.
        /// </summary>
        protected IObservable<bool> OnSave()
        {
            if (LocationsManagementViewModel.LocationsToApply.Any(location => location.AreProfileAttributesLoading))
            {
                return Observable.Return(false);
            }

            return LocationsManagementViewModel.ObserveApplyingAttributesForLocations()
                                               .Select(attributesApplied => attributesApplied && ValidateDataAndExecuteSave());
        }

        /// <summary>
        /// Uses the options stored by Initialize; grouping data is requested before the tree load
        /// starts.
        /// </summary>
        private void OnViewLoaded()
        {
            LocationsManagementViewModel.LoadProfileGroupingData();
            LocationsManagementViewModel.LoadNavigationTree(_suggestedLocationsLoadingData, _isItSendAndFileDialog, _initialSuggestiveLocation, _shouldPreApplyPrivateAccessTemplate);
        }

        protected abstract void OnViewUnloaded();
    }
}
