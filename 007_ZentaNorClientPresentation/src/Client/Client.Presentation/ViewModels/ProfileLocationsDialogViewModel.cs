/*
 * Drives a dialog that edits profile attributes for one or more storage locations and accepts only
 * when all of them pass validation. Callers set caption and title with InitializeDialogParameters,
 * which empties Locations, then call AddLocation once per location. Each location view model is
 * resolved from the injection container and removes itself through its OnLocationRemoved command.
 * AcceptCommand runs ValidateLocations and closes the dialog with true only on success. The count
 * caption and each location's remove permission are recomputed after every add or removal.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class ProfileLocationsDialogViewModel : DialogReactiveObject
	{
		private const string PLURAL_SUFFIX = "s";

		private readonly IInjectionContainer simpleInjectionContainer;
		private readonly IPromptIfEmptyHelper promptIfEmptyHelper;
		private string selectedLocationsCountCaption;
		private readonly IExceptionLogger exceptionLogger;

		private bool showGroupedAttributes;

		public ProfileLocationsDialogViewModel(
			IExceptionLogger exceptionLogger,
			IInjectionContainer simpleInjectionContainer,
			INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter,
			IPromptIfEmptyHelper promptIfEmptyHelper,
			ResizableDialogViewModel resizableDialogViewModel)
		{
			Locations = new ObservableCollection<LocationViewModel>();
			this.simpleInjectionContainer = simpleInjectionContainer;
			this.promptIfEmptyHelper = promptIfEmptyHelper;
			this.exceptionLogger = exceptionLogger;
			ResizableDialogViewModel = resizableDialogViewModel;
			ResizableDialogViewModel.Initialize(GetType());

			// Errors thrown in this handler go to the exception logger instead of ending the
			// command.
			AcceptCommand = ReactiveCommand.Create();
			AcceptCommand.SubscribeSafe(
				location =>
				{
					if (ValidateLocations())
					{
						CloseDialogCommand.Execute(true);
					}
				},
				exceptionLogger)
				.DisposeWith(this);

			// Read once here; every location added later gets the same grouping flag.
			showGroupedAttributes = ndProfileAttributesGroupAdapter.IsProfileGroupsConfigured();
		}

		public void InitializeDialogParameters(string mainButtonCaption, string dialogTitle)
		{
			// Clears earlier locations, so it must run before AddLocation when the dialog is
			// reused.
			Locations.Clear();
			MainButtonCaption = mainButtonCaption;
			DialogTitle = dialogTitle;
		}

		public void AddLocation(
			StorageItemInfo locationInfo,
			List<ProfileAttribute> profileAttributes,
			ShortCabinetMetadata cabinetMetadata,
			CabinetInfo cabinetInfo,
			string locationError,
			bool isNewDocument,
			bool allowClosedAttributes)
		{
			var location = simpleInjectionContainer.Resolve<LocationViewModel>();
			location.IsForNewDocument = isNewDocument;
			location.AllowClosedAttributes = allowClosedAttributes;
			location.InitializeViewModel(locationInfo, profileAttributes, cabinetMetadata, cabinetInfo, locationError, showGroupedAttributes);
			// A new command per location; its argument is the LocationViewModel to drop from
			// Locations.
			location.OnLocationRemoved = ReactiveCommand.Create();
			location.OnLocationRemoved.SubscribeSafe(
				removedLocation =>
				{
					var locationViewModel = removedLocation as LocationViewModel;
					Locations.Remove(locationViewModel);
					RebuildSelectedLocationsCountCaption();
				},
				exceptionLogger);

			Locations.Add(location);
			RebuildSelectedLocationsCountCaption();
		}

		/// <summary>
		/// Checks run in order and stop at the first failure, which brings that location into view.
		/// The order is attributes flagged invalid, then location-level errors, then empty
		/// attributes the prompt helper rejects, unless ignorePromptIfEmpty is set.
		/// </summary>
		public bool ValidateLocations(bool ignorePromptIfEmpty = false)
		{
			foreach (var location in Locations.SelectMany(l => l.ProfileAttributes))
			{
				// Each attribute leaves edit mode and shows errors only if invalid; the next check
				// reads the DisplayErrors set here.
				location.DisplayErrors = !location.IsValid;
				location.IsInEditMode = false;
			}

			var invalidLocation = Locations.FirstOrDefault(l => l.ProfileAttributes.Any(pa => pa.DisplayErrors));
			if (invalidLocation != null)
			{
				ProfileAttributesHelper.SetFocusToFirstInvalidProfile(invalidLocation.ProfileAttributes);
				invalidLocation.BringIntoView = true;
				return false;
			}

			var invalidLocationViewModel = Locations.FirstOrDefault(vm => vm.HasError);
			if (invalidLocationViewModel != null)
			{
				invalidLocationViewModel.BringIntoView = true;
				return false;
			}

			// The helper gets each location with its attribute models; failing needs both a
			// non-true result and at least one returned location.
			if (!ignorePromptIfEmpty && promptIfEmptyHelper.CheckAndPromptMultipleLocations(
				Locations.ToDictionary(location => location, location => location.ProfileAttributes.Select(attribute => attribute.Model)),
				out var promptIfEmptyLocation) != true
				&& promptIfEmptyLocation?.Any() == true)
			{
				var firstInvalidLocation = promptIfEmptyLocation.First();
				ProfileAttributesHelper.SetFocusToFirstInvalidProfile(firstInvalidLocation.ProfileAttributes);
				promptIfEmptyLocation.First().BringIntoView = true;
				return false;
			}

			return true;
		}

		private void RebuildSelectedLocationsCountCaption()
		{
			// Example: 3 locations format the caption with 3 and "s"; a single location gets the
			// empty suffix.
			var moreThanOneLocation = Locations.Count > 1;

			SelectedLocationsCountCaption = string.Format(
				Properties.Resources.SelectedLocationsCaption,
				Locations.Count,
				moreThanOneLocation ? PLURAL_SUFFIX : string.Empty);

			foreach (var location in Locations)
			{
				// With one location left, it cannot be removed.
				location.CanRemoveLocation = moreThanOneLocation;
			}
		}

		public ObservableCollection<LocationViewModel> Locations { get; set; }
		public IReactiveCommand<object> AcceptCommand { get; set; }

		public string MainButtonCaption { get; set; }
		public string DialogTitle { get; set; }

		public string SelectedLocationsCountCaption
		{
			get { return selectedLocationsCountCaption; }
			private set { this.RaiseAndSetIfChanged(ref selectedLocationsCountCaption, value); }
		}

		public ResizableDialogViewModel ResizableDialogViewModel { get; private set; }
	}
}
