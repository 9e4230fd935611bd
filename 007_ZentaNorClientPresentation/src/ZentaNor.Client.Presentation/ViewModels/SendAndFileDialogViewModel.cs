/*
 * Runs the Send and File dialog for an Outlook item and records the user's choice in
 * SendAndFileResult before the dialog closes. SendAndFileCommand is enabled only while at least
 * one location is selected and none is still loading profile attributes. Running it checks
 * authentication first and then the item name, and only after both does it start the base save. A
 * successful save stores the location metadata for AssignedOutlookItemId. Dialog size and splitter
 * position are loaded per type name at construction and saved when the view unloads.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using ReactiveUI;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Properties;
using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class SendAndFileDialogViewModel : SaveOutlookMessagesBaseViewModel
	{
		private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
		private readonly IDialogFactory dialogFactory;
		private string nameOfItemIsGoingToBeSendAndFile;

		/// <summary>
		/// SendAndFileResult holds one of these values when the dialog closes through its commands
		/// or the save path.
		/// </summary>
		public enum SendAndFileUserChoice
		{
			SendAndFile = 2,
			SendOnly = 3
		}

		#region Public Properties

		public string AssignedOutlookItemId { get; set; }

		public SendAndFileUserChoice SendAndFileResult { get; private set; }

		public IReactiveCommand<object> SendAndFileCommand { get; private set; }

		public IReactiveCommand<object> SendOnlyCommand { get; private set; }

		#endregion

		public SendAndFileDialogViewModel(INdFileExplorerAdapter ndFileExplorerAdapter, IExceptionLogger exceptionLogger,
			LocationsManagementViewModel locationsManagementViewModel, IAuthenticationAdapter authenticationAdapter,
			ILoginProvider loginProvider, IScheduler asyncSchedulerInstance, IDialogFactory dialogFactory)
			: base(exceptionLogger, locationsManagementViewModel)
		{
			this.ndFileExplorerAdapter = ndFileExplorerAdapter;
			this.dialogFactory = dialogFactory;
			// The condition is recomputed on every count or item change. For example, two selected
			// locations with one still loading profile attributes gives false.
			var canExecuteSaveCommand = Observable.Merge(LocationsManagementViewModel.SelectedLocationsViewModel.SelectedLocations.CountChanged.Select(_ => true),
					LocationsManagementViewModel.SelectedLocationsViewModel.SelectedLocations.ItemChanged.Select(_ => true))
				.Select(_ => LocationsManagementViewModel.SelectedLocationsViewModel.SelectedLocations != null &&
							 LocationsManagementViewModel.SelectedLocationsViewModel.SelectedLocations.Any() &&
							 !LocationsManagementViewModel.SelectedLocationsViewModel.SelectedLocations.Any(l => l.IsProfileAttributesLoading));
			SendAndFileCommand = ReactiveCommand.Create(canExecuteSaveCommand);
			// Switch means that if the command runs again before an authentication check finishes,
			// only the latest check's result reaches ValidateFileNameAndSave.
			SendAndFileCommand
				.Select(_ => AuthenticationChecker.CheckAuthenticationState(
					authenticationAdapter, loginProvider, asyncSchedulerInstance, exceptionLogger))
				.Switch()
				.SubscribeSafe(canStartSave =>
					{
						ValidateFileNameAndSave(canStartSave);
					}, exceptionLogger)
				.DisposeWith(this);

			SendOnlyCommand = ReactiveCommand.Create().OnExecuteCompleted(_ =>
			{
				SendAndFileResult = SendAndFileUserChoice.SendOnly;
				CloseDialogCommand.Execute(true);
			});


			InitializeVisualParameters();
			// The locations view model is disposed together with this dialog.
			locationsManagementViewModel.DisposeWith(this);
		}

		/// <summary>
		/// Must be called before SendAndFileCommand runs. The name feeds the reserved-name check
		/// and the id keys the saved location metadata.
		/// </summary>
		public void Initialize(SuggestedLocationsLoadingData suggestedLocationsLoadingData, string nameOfItemIsGoingToBeSendAndFile, string ndItemId)
		{
			Initialize(suggestedLocationsLoadingData, null, isItSendAndFileDialog: true);
			this.nameOfItemIsGoingToBeSendAndFile = nameOfItemIsGoingToBeSendAndFile;
			AssignedOutlookItemId = ndItemId;
		}

		private void ValidateFileNameAndSave(bool canStartSave)
		{
			// Without a successful authentication the dialog closes as if Send Only was chosen.
			if (!canStartSave)
			{
				// user is not authorized. Cannot save the item.
				SendAndFileResult = SendAndFileUserChoice.SendOnly;
				CloseDialogCommand.Execute(true);
				return;
			}

			// A reserved file name shows a message box and leaves the dialog open, so the user can
			// still pick Send Only.
			if (FileNameNormalization.ValidateIfFileNameReserved(nameOfItemIsGoingToBeSendAndFile))
			{
				dialogFactory.ShowMessageBox(ZentaNor.Client.Presentation.Properties.Resources.FileNameIsReservedForWindowsUseCaption, ZentaNor.Client.Presentation.Properties.Resources.ZentaNorMessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.None, false);
				return;
			}
			OnSave()
				.Subscribe()
				.DisposeWith(this);
		}

		protected override void InitializeVisualParameters()
		{
			// The defaults are used when no saved properties exist for this type name.
			DialogVisualParameters = ndFileExplorerAdapter.LoadDialogViewProperties(GetType().Name) ?? DialogVisualParameters.OutlookSendAndFileDialogDefault;
			LocationsManagementViewModel.LocationPanelSplitterPosition = new GridLength(DialogVisualParameters.SplitterPosition);
		}

		protected override void OnViewUnloaded()
		{
			// The current splitter position is written back before saving, so the next dialog
			// opens with it.
			DialogVisualParameters.SplitterPosition = LocationsManagementViewModel.LocationPanelSplitterPosition.Value;
			ndFileExplorerAdapter.SaveDialogViewProperties(GetType().Name, DialogVisualParameters);
			LocationsManagementViewModel.NavigationSelectableTreeViewModel.UnregisterUserErrorHandler();
		}

		protected override bool ValidateDataAndExecuteSave()
		{
			// Invalid locations return false and leave the dialog open with no result set.
			if (!LocationsManagementViewModel.ValidateSelectedLocations(true))
			{
				return false;
			}

			var selectedLocations = LocationsManagementViewModel.SelectedLocationsViewModel.SelectedLocations.Select(locationViewModel => locationViewModel.Model).ToList();
			ndFileExplorerAdapter.SaveEmailLocationsMetadata(AssignedOutlookItemId, selectedLocations, true);
			SendAndFileResult = SendAndFileUserChoice.SendAndFile;
			CloseDialogCommand.Execute(true);
			return true;
		}
	}
}
