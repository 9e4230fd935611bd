/*
 * View model for a dialog that saves checked Outlook messages and attachments to one or more
 * chosen locations. Setting Model rebuilds a flat list in which each message is followed by its
 * attachments, and passes it to the documents list view model. Save and Save-and-close commands
 * are enabled or disabled from change streams on the locations, messages and attachments; each run
 * goes through the base OnSave and, when that yields true, ends in SaveCompleted.
 * ValidateDataAndExecuteSave checks names and locations, copies the selection into Model and hands
 * a clone to the callback given to Initialize. Splitter layout is loaded at construction and
 * written back when the view unloads.
 */
using System;
using System.Linq;
using System.Windows;
using System.Reactive.Disposables;
using System.Collections.Generic;
using System.Reactive.Linq;

using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;

using ZentaNor.Client.Common.Contracts.Interfaces;

using ZentaNor.Client.Presentation.Tools;

using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class SaveOutlookMessagesDialogViewModel : SaveOutlookMessagesBaseViewModel
	{
		private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
		private readonly IExceptionLogger exceptionLogger;
		private readonly IOutlookDocumentHelper outlookDocumentHelper;
		private readonly IEchoingServiceAdapter echoingServiceAdapter;
		/// <summary>
		/// Backing field for SplitterPosition; its value is stored into DialogVisualParameters when
		/// the view unloads.
		/// </summary>
		private GridLength splitterPosition;

		private SaveOutlookMessagesDialogModel model;
		private readonly ObservableAsPropertyHelper<string> dialogTitleHelper;
		private readonly IDisposable saveSelectedDisposable;
		/// <summary>
		/// Set only by Initialize and invoked without a null check in ValidateDataAndExecuteSave,
		/// so Initialize must be called before a save passes validation.
		/// </summary>
		private Action<SaveOutlookMessagesDialogModel> scheduleSaveAction;

		public SaveOutlookMessagesDialogViewModel(INdFileExplorerAdapter ndFileExplorerAdapter,
												  IExceptionLogger exceptionLogger,
												  IOutlookDocumentHelper outlookDocumentHelper,
												  IEchoingServiceAdapter echoingServiceAdapter,
												  OutlookDocumentsListViewModel emailListViewModel,
												  LocationsManagementViewModel locationsManagementViewModel)
			: base(exceptionLogger, locationsManagementViewModel)
		{
			this.ndFileExplorerAdapter = ndFileExplorerAdapter;
			this.exceptionLogger = exceptionLogger;
			this.outlookDocumentHelper = outlookDocumentHelper;
			this.echoingServiceAdapter = echoingServiceAdapter;

			OutlookDocumentsListViewModel = emailListViewModel;

			// RaiseAndSetIfChanged updates the model field before notifying, so
			// InitializeViewModel already sees the new model when it reads that field.
			this.WhenAnyValue(viewModel => viewModel.Model)
				.SubscribeUISafe(model => model.NullCheck(_ => InitializeViewModel()), exceptionLogger)
				.DisposeWith(this);

			// Only top-level messages are counted: attachment and message-text rows are excluded.
			// For example, two mails with three attachments each make an eight-row list, and the
			// title shows 2.
			dialogTitleHelper = emailListViewModel.WhenAnyValue(listViewModel => listViewModel.OutlookItemsList)
				.Select(list => list.NullCheck(i => i.Count(item => !item.IsAttachment && !item.IsMessageText), 0))
				.Select(count => string.Format(Properties.Resources.SaveOutlookMessagesWindowCaption, count))
				.ToProperty(this, x => x.WindowTitle, null, RxApp.MainThreadScheduler);

			// The selected-locations view model can trigger validation through this command;
			// passing false forwards showPromptIfEmptyConfirmation as false to
			// ValidateSelectedLocations.
			LocationsManagementViewModel.SelectedLocationsViewModel.ForceValidateViewModelCommand = ReactiveCommand.Create();
			LocationsManagementViewModel.SelectedLocationsViewModel.ForceValidateViewModelCommand
				 .SubscribeSafe(_ => ValidateBeforeSave(false), exceptionLogger)
				 .DisposeWith(this);

			// Kept in its own field so OnViewUnloaded can dispose the save subscriptions.
			saveSelectedDisposable = CreateSaveCommandsSubscriptions();

			emailListViewModel.DisposeWith(this);
			locationsManagementViewModel.DisposeWith(this);

			// This also calls OutlookDocumentsListViewModel.InitializeSubscriptions, so it has to
			// run after that property is assigned above.
			InitializeVisualParameters();
			// Default result; SaveCompleted raises it to SaveAndDoProfileAttributeSynch when a
			// saved location matches the initial suggested one.
			SaveResult = SaveDialogResult.SaveOnly;
		}

		public void Initialize(Action<SaveOutlookMessagesDialogModel> scheduleSaveAction)
		{
			this.scheduleSaveAction = scheduleSaveAction;
		}

		/// <summary>
		/// A null rule, None and Msg all map to Messages, and any value not handled by the switch
		/// also falls through to Messages.
		/// </summary>
		private QuickSelectionRule ConvertEmailSelectedSaveTypes(EmailSelectedSaveTypes? rule)
		{
			if (rule == null)
				return QuickSelectionRule.Messages;

			if (rule != null)
				switch (rule.GetValueOrDefault())
				{
					case EmailSelectedSaveTypes.Attachments:
						return QuickSelectionRule.Attachments;
					case EmailSelectedSaveTypes.AttachmentsAndText:
						return QuickSelectionRule.MessagesAndAttachments;
					case EmailSelectedSaveTypes.Msg:
						return QuickSelectionRule.Messages;
					case EmailSelectedSaveTypes.None:
						return QuickSelectionRule.Messages;
				}

			return QuickSelectionRule.Messages;
		}

		private IDisposable CreateSaveCommandsSubscriptions()
		{
			var compositeDisposable = new CompositeDisposable();

			var locationsWereAddedOrRemoved = LocationsManagementViewModel.SelectedLocationsViewModel.SelectedLocations
				.CountChanged.Select(_ => true);

			var selectedLocationWasChanged = LocationsManagementViewModel.SelectedLocationsViewModel.SelectedLocations
				.ItemChanged.Select(_ => true);

			// Switch drops the old list's ItemChanged stream when the list is replaced, and
			// StartWith(true) makes can-execute re-evaluate as soon as a new list arrives.
			var mailItemWasChanged = this.WhenAnyValue(vm => vm.OutlookDocumentsListViewModel.OutlookItemsList)
				.Where(l => l != null)
				.Select(list => list.ItemChanged.Select(_ => true).StartWith(true))
				.Switch();

			// Attachments from every mail are collected into a new change-tracking list each time
			// the list is replaced, so checking an attachment also refreshes can-execute.
			var mailItemsAttachmentWasChanged = this.WhenAnyValue(vm => vm.OutlookDocumentsListViewModel.OutlookItemsList)
				.Where(list => list != null)
				.Select(mailItems => new ReactiveList<MailItemViewModel>(mailItems.SelectMany(i => i.Attachments)){ ChangeTrackingEnabled = true }.ItemChanged.Select(_ => true))
				.Switch();

			// With only the merged stream as input, every signal from any of the four sources
			// recomputes CanExecuteSave.
			var canExecuteSave = Observable.CombineLatest(
					Observable.Merge(
						mailItemWasChanged,
						locationsWereAddedOrRemoved,
						mailItemsAttachmentWasChanged,
						selectedLocationWasChanged))
				.Select(_ => CanExecuteSave());

			SaveCommand = ReactiveCommand.Create(canExecuteSave);
			SaveAndCloseCommand = ReactiveCommand.Create(canExecuteSave);

			// Records which command fired last, false for Save and true for SaveAndClose. It is
			// built before SubscribeOnSave, so SaveCompleted can read which command triggered the
			// save.
			var closeAfterSave = new ObservableAsPropertyHelper<bool>(
											Observable.Merge(
												SaveCommand.Select(_ => false),
												SaveAndCloseCommand.Select(_ => true)),
											_ => { },
											false);
			_ = closeAfterSave.Value;

			SubscribeOnSave(SaveCommand, compositeDisposable, closeAfterSave);
			SubscribeOnSave(SaveAndCloseCommand, compositeDisposable, closeAfterSave);

			compositeDisposable.Add(closeAfterSave);

			return compositeDisposable;
		}

		/// <summary>
		/// SelectMany runs OnSave once per execution; only true results reach SaveCompleted, and
		/// false results end the run with no further action.
		/// </summary>
		private void SubscribeOnSave(IReactiveCommand<object> command, CompositeDisposable disposable, ObservableAsPropertyHelper<bool> closeAfterSave)
		{
			disposable.Add(command
				.SelectMany(_ => OnSave())
				.Where(areProfileAttributesAppliedAndUserInputIsValid => areProfileAttributesAppliedAndUserInputIsValid)
				.SubscribeSafe(_ => SaveCompleted(closeAfterSave.Value), exceptionLogger));
		}

		/// <summary>
		/// True only when at least one location is selected, no location is still loading profile
		/// attributes, and at least one mail or attachment is checked. A null IsChecked counts as
		/// unchecked, so one location that is not loading plus one checked attachment gives true.
		/// </summary>
		private bool CanExecuteSave()
		{
			if (LocationsManagementViewModel.SelectedLocationsViewModel.SelectedLocations != null &&
				OutlookDocumentsListViewModel.OutlookItemsList != null &&
				LocationsManagementViewModel.SelectedLocationsViewModel.SelectedLocations.Count > 0)
			{
				var isAnyLocationLoadingProfileAttribute = LocationsManagementViewModel.SelectedLocationsViewModel.SelectedLocations.Any(l => l.IsProfileAttributesLoading);

				if (isAnyLocationLoadingProfileAttribute)
					return false;

				var isAnyEmailChecked = OutlookDocumentsListViewModel.OutlookItemsList.Any(i => i.IsChecked.GetValueOrDefault());

				return isAnyEmailChecked || OutlookDocumentsListViewModel.OutlookItemsList.Any(l => l.Attachments.Any(a => a.IsChecked.GetValueOrDefault()));
			}

			return false;
		}

		public SaveDialogResult SaveResult { get; set; }

		/// <summary>
		/// Example: mail A with a text row and two files, then mail B with one file, gives A, text,
		/// file, file, B, file. Mail numbers are 0,0,0,0,1,1 and attachment indexes are 0,0,1 for
		/// A's rows and 0 for B's. The text row keeps index 0 and does not advance the counter.
		/// </summary>
		private void InitializeViewModel()
		{
			var quickSelectionRule = ConvertEmailSelectedSaveTypes(ndFileExplorerAdapter.GetOutlookQuickSelectionRule());
			var sequenceNumber = 0;
			var resultDocumentList = new List<MailItemViewModel>();

			foreach (var pair in model.OutlookItemsWithAttachments)
			{
				var mailItemViewModle = new MailItemViewModel(pair.Key, pair.Value, exceptionLogger, outlookDocumentHelper, echoingServiceAdapter).DisposeWith(this);
				mailItemViewModle.MailNumber = sequenceNumber;
				resultDocumentList.Add(mailItemViewModle);

				int attachmentSequenceNumber = 0;
				foreach (var attachment in mailItemViewModle.Attachments)
				{
					attachment.MailNumber = sequenceNumber; attachment.AttachmentIndex = !attachment.IsMessageText ? attachmentSequenceNumber++ : 0;
				}

				resultDocumentList.AddRange(mailItemViewModle.Attachments);
				sequenceNumber++;
			}

			OutlookDocumentsListViewModel.OutlookItemsList = new ReactiveList<MailItemViewModel>(resultDocumentList) { ChangeTrackingEnabled = true};
			OutlookDocumentsListViewModel.InitializeQuickSelectionRule(quickSelectionRule);
		}

		/// <summary>
		/// Stops at the first message holding an invalid name, puts that row into name-edit mode,
		/// focuses it and scrolls it into view, and returns false without checking locations.
		/// </summary>
		private bool ValidateBeforeSave(bool showPromptIfEmptyConfirmation = true)
		{
			foreach (var item in OutlookDocumentsListViewModel.OutlookItemsList)
			{
				var firstInvalidMailItem = item.GetFirstInvalidMailItem();

				if (firstInvalidMailItem != null)
				{
					firstInvalidMailItem.GoToEditMailItemNameModeCommand.Execute(null);
					// Setting false and then true makes the value change even if it was already
					// true.
					firstInvalidMailItem.SetFocusToNameTxtBox = false;
					firstInvalidMailItem.SetFocusToNameTxtBox = true;

					firstInvalidMailItem.BringIntoView = true;

					return false;
				}
			}

			return LocationsManagementViewModel.ValidateSelectedLocations(showPromptIfEmptyConfirmation);
		}

		/// <summary>
		/// Stores the navigation location, flags profile-attribute sync if needed, and then either
		/// closes the dialog or shows a confirmation and clears every selected location so the
		/// dialog is ready for the next save.
		/// </summary>
		private void SaveCompleted(bool closeAfterSave)
		{
			SaveNavigationLocation();

			// Any null along either id chain makes the comparison false, so the result stays
			// SaveOnly.
			var location = LocationsManagementViewModel?.SelectedLocationsViewModel?.SelectedLocations?.FirstOrDefault(x => x.Model?.SelectedDirectoryModel?.Id?.Equals(InitialSuggestiveLocation?.StorageItemInfo?.Id) ?? false);
			if (location != null)
			{
				SaveResult = SaveDialogResult.SaveAndDoProfileAttributeSynch;
			}

			if (closeAfterSave)
			{
				CloseDialogCommand.Execute(true);
				return;
			}

			LocationsManagementViewModel.ShowSaveConfirmationMessageCommand.Execute(true);

			DeselectAllLocations();
		}

		/// <summary>
		/// Uses the first location of Model, which ValidateDataAndExecuteSave filled in, and saves
		/// it only if it is still among the selected locations.
		/// </summary>
		private void SaveNavigationLocation()
		{
			var location = model.SelectedLocations.FirstOrDefault();

			if (location != null)
			{
				var foundLocation = LocationsManagementViewModel.SelectedLocationsViewModel.SelectedLocations
						.FirstOrDefault(i => i.Location.Id.AreIdsEqual(location.SelectedDirectoryModel.Id));

				if (foundLocation != null)
				{
					NavigationSettingsHelper.SaveNavigationLocation(foundLocation.Location, ndFileExplorerAdapter, exceptionLogger);
				}
			}
		}

		private void DeselectAllLocations()
		{
			// Iterates a copy of the model's locations, unchecking each one in the tree and
			// removing it from the selected list by directory id.
			model.SelectedLocations.ToList().ForEach(item =>
			{
				LocationsManagementViewModel.NavigationSelectableTreeViewModel.UncheckItems(item.SelectedDirectoryModel.Id);
				LocationsManagementViewModel.SelectedLocationsViewModel.RemoveLocationCommand.Execute(item.SelectedDirectoryModel.Id);
			});
		}

		protected override void InitializeVisualParameters()
		{
			// Settings are keyed by the type name; OnViewUnloaded writes them back under the same
			// key.
			DialogVisualParameters = ndFileExplorerAdapter.LoadDialogViewProperties(GetType().Name) ?? DialogVisualParameters.OutlookSaveDialogDefault;

			SplitterPosition = new GridLength(DialogVisualParameters.SplitterPosition);

			LocationsManagementViewModel.LocationPanelSplitterPosition = new GridLength(DialogVisualParameters.LocationPanelSplitterPosition);

			OutlookDocumentsListViewModel.InitializeSubscriptions();
		}

		protected override void OnViewUnloaded()
		{
			// Save subscriptions are released first, then the current splitter positions are
			// written back into the loaded parameters and saved.
			saveSelectedDisposable?.Dispose();

			DialogVisualParameters.SplitterPosition = SplitterPosition.Value;
			DialogVisualParameters.LocationPanelSplitterPosition = LocationsManagementViewModel.LocationPanelSplitterPosition.Value;
			ndFileExplorerAdapter.SaveDialogViewProperties(GetType().Name, DialogVisualParameters);

			LocationsManagementViewModel.NavigationSelectableTreeViewModel.UnregisterUserErrorHandler();
		}

		/// <summary>
		/// When validation fails, Model is left unchanged and false is returned.
		/// </summary>
		protected override bool ValidateDataAndExecuteSave()
		{
			if (!ValidateBeforeSave())
			{
				return false;
			}

			Model.SelectedDocuments = OutlookDocumentsListViewModel.GetDocumentsToSave();
			Model.SelectedLocations = LocationsManagementViewModel.SelectedLocationsViewModel.GetLocationsModels();

			// A clone is scheduled, so later edits to Model in this still-open dialog do not
			// change the save that was already queued.
			scheduleSaveAction(Model.Clone());

			return true;
		}

		public string WindowTitle => dialogTitleHelper.Value;

		public GridLength SplitterPosition
		{
			get { return splitterPosition; }
			set { this.RaiseAndSetIfChanged(ref splitterPosition, value); }
		}

		public OutlookDocumentsListViewModel OutlookDocumentsListViewModel { get; private set; }

		public SaveOutlookMessagesDialogModel Model
		{
			get { return model; }
			set { this.RaiseAndSetIfChanged(ref model, value); }
		}

		public IReactiveCommand<object> SaveCommand { get; private set; }

		public IReactiveCommand<object> SaveAndCloseCommand { get; private set; }
	}
}
