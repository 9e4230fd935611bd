/*
 * Keeps the list of chosen locations for a locations panel: AddLocation resolves an
 * OutlookLocationViewModel from the container, copies the panel's flags and shared
 * SuggestedLocationsLoadingData into it, and wires its commands back to this panel. A location's
 * own remove request goes through RemoveLocationCommand with its id, and RemoveLocation drops it
 * from SelectedLocations and disposes it, which also ends the subscriptions tied to it. Because
 * the flags are copied when a location is added, IsForNewDocument, ShowGroupedAttributes,
 * ShouldPreApplyPrivateAccessTemplate and SuggestedLocationsLoadingData must be set before
 * AddLocation. GetLocationsModels collects the result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The locations checked in the tree of a locations panel, each with its profile attributes and security template.
    /// </summary>
    public class SelectedLocationsViewModel : ViewModelReactiveObject
    {
        private readonly IInjectionContainer container;
        private readonly IExceptionLogger exceptionLogger;

        public SelectedLocationsViewModel(IInjectionContainer container, IExceptionLogger exceptionLogger)
        {
            this.container = container;
            this.exceptionLogger = exceptionLogger;
            // Change tracking makes the list report property changes inside its items, so bindings
            // on the list also see edits made within a location.
            SelectedLocations = new ReactiveList<OutlookLocationViewModel> { ChangeTrackingEnabled = true };
            SuggestedLocationsLoadingData = new SuggestedLocationsLoadingData();

            RemoveLocationCommand = ReactiveCommand.Create();
            // The parameter arrives as object; anything that is not a string reaches
            // RemoveLocation as null.
            RemoveLocationCommand.SubscribeSafe(locationId => RemoveLocation(locationId as string), exceptionLogger)
                .DisposeWith(this);
        }

        public ReactiveList<OutlookLocationViewModel> SelectedLocations { get; }

        public bool IsForNewDocument { get; set; } = true;

        /// <summary>Gets or sets whether the caller does not take the profile attributes of the locations: they are not validated then.</summary>
        public bool DoNotLoadProfileAttrs { get; set; }

        public bool ShowGroupedAttributes { get; set; }

        public bool ShouldPreApplyPrivateAccessTemplate { get; set; }

        public SuggestedLocationsLoadingData SuggestedLocationsLoadingData { get; set; }

        /// <summary>Gets or sets the command run for a location that asks to be validated once its metadata is loaded.</summary>
        public IReactiveCommand<object> ForceValidateViewModelCommand { get; set; }

        /// <summary>Gets the command that takes the location of the given id off the list.</summary>
        public IReactiveCommand<object> RemoveLocationCommand { get; }

        public void AddLocation(ItemViewModel location, bool forceValidateOnLoadingFinished)
        {
            // Ids are compared with AreIdsEqual, so adding a location already in the list, or a
            // null one, leaves the list unchanged and creates no view model.
            if (location == null || SelectedLocations.Any(selected => selected.Location.Id.AreIdsEqual(location.Id)))
            {
                return;
            }

            var locationViewModel = container.Resolve<OutlookLocationViewModel>();
            // Copied at add time: changing IsForNewDocument later does not affect locations
            // already in the list.
            locationViewModel.IsForNewDocument = IsForNewDocument;
            locationViewModel.OnLocationRemoved = ReactiveCommand.Create();
            // The id is captured here, and the subscription is disposed with the location's view
            // model, so it ends when RemoveLocation disposes it.
            locationViewModel.OnLocationRemoved.SubscribeSafe(_ => RemoveLocationCommand.Execute(location.Id), exceptionLogger)
                .DisposeWith(locationViewModel);
            locationViewModel.OnLoadingFinished = ReactiveCommand.Create();
            // Only a location whose ForceValidateOnLoadingFinished is true when loading ends asks
            // for validation; if ForceValidateViewModelCommand is null nothing happens.
            locationViewModel.OnLoadingFinished
                .Where(_ => locationViewModel.ForceValidateOnLoadingFinished)
                .SubscribeSafe(_ => ForceValidateViewModelCommand?.Execute(locationViewModel), exceptionLogger)
                .DisposeWith(locationViewModel);
            // Both commands are set before initialization, so any use of them during it already
            // reaches this panel.
            locationViewModel.InitializeViewModel(location, forceValidateOnLoadingFinished, SuggestedLocationsLoadingData, ShowGroupedAttributes);
            if (ShouldPreApplyPrivateAccessTemplate)
            {
                locationViewModel.SelectPrivateAccessTemplateWhenSecurityTemplatesWillBeLoaded();
            }

            // Added last, so observers of SelectedLocations only see a fully set-up location.
            SelectedLocations.Add(locationViewModel);
        }

        public IList<LocationModel> GetLocationsModels()
        {
            // One model per location, in list order; an empty list gives an empty result.
            return SelectedLocations.Select(location => location.Model).ToList();
        }

        private void RemoveLocation(string locationId)
        {
            // An id not in the list does nothing.
            var locationViewModel = SelectedLocations.FirstOrDefault(location => location.Location.Id.AreIdsEqual(locationId));
            if (locationViewModel == null)
            {
                return;
            }

            // Removed before it is disposed, so the list never holds a disposed view model.
            SelectedLocations.Remove(locationViewModel);
            locationViewModel.Dispose();
        }
    }
}
