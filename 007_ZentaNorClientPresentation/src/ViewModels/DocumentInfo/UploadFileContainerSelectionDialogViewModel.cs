/*
 * Drives a location-selection dialog that uploads a single file, optionally with email metadata,
 * into the directory picked in the navigation tree. Initialize stores the path and email info,
 * pre-fills the name box from the path and passes the file size to the base dialog. On accept,
 * validation runs off the UI thread; if it passes, user-error prompts are auto-cancelled while
 * UploadFile runs. On success the created document is exposed, recent location and profile
 * template are recorded and the dialog closes; on failure an error is shown and the dialog stays
 * open for another try.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.EmailData.Contracts.Models;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class UploadFileContainerSelectionDialogViewModel: BaseContainerSelectionDialogViewModel
	{
		private readonly IFileInfoHelper fileInfoHelper;

		/// <summary>
		/// Holds the active UserError registration; null means none is registered, so repeated
		/// accepts never stack handlers.
		/// </summary>
		private IDisposable userErrorHandler;
		private String filePath;
		/// <summary>
		/// May be null, in which case the upload carries no email metadata and no sent date.
		/// </summary>
		private EmailInfo emailInfo;

		public UploadFileContainerSelectionDialogViewModel(IEchoingServiceAdapter adapter,
														   ICabinetManagementAdapter cabinetManagementAdapter,
														   IExceptionLogger exceptionLogger,
														   ViewModelFactory viewModelFactory,
														   NavigationTreeViewModel navigationTreeViewModel,
														   IMessageProvider messageProvider,
														   INdFileExplorerAdapter ndFileExplorerAdapter,
														   SearchViewModel searchViewModel,
														   IDialogFactory dialogFactory,
														   IInjectionContainer container,
														   ISearchNodeHelper searchNodeHelper,
														   INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter,
														   IPromptIfEmptyHelper promptIfEmptyHelper,
														   IFileNameValidator fileNameValidator,
														   IRepositoryOptionsHelper repositoryOptionsHelper,
														   IFileInfoHelper fileInfoHelper)
			: base(adapter,
				   cabinetManagementAdapter,
				   exceptionLogger,
				   viewModelFactory,
				   navigationTreeViewModel,
				   messageProvider,
				   ndFileExplorerAdapter,
				   searchViewModel,
				   dialogFactory,
				   container,
				   searchNodeHelper,
				   ndProfileAttributesGroupAdapter,
				   promptIfEmptyHelper,
				   fileNameValidator,
				   repositoryOptionsHelper)
		{
			this.fileInfoHelper = fileInfoHelper;
			IsNewDocument = true;
		}

		/// <summary>
		/// Set only when the upload succeeds; remains null after a failed or cancelled attempt.
		/// </summary>
		public DocumentInfo CreatedDocument { get; private set; }

		public void Initialize(String filePath, EmailInfo emailInfo)
		{
			this.filePath = filePath;
			this.emailInfo = emailInfo;
			AutomationIdPrefix = "UploadFileContainerSelectionDialog_";
			FileName = fileInfoHelper.GetFileNameWithoutExtension(filePath);
			InitializeVisualParameters(Resources.SelectLocationDialogTitle, Resources.SaveButtonCaption, true, true);
			InitializeProfileSubscriptions();
			// A one-entry map of path to size, the same shape the multi-file dialog passes.
			SetFilesData(new Dictionary<string, long> { { filePath, fileInfoHelper.GetFileSize(filePath) } });
		}

		protected override void LoadDialogContent()
		{
			Observable.Start(() =>
			{
				var settings = NavigationSettingsHelper.GetNavigationSettings(EchoingServiceAdapter, Logger);
				NavigationTreeViewModel.LoadNavigationItems(settings.WEPPSaveNavigation, null, null, false, false);
				IsFileNameFocused = true;
			});
		}

		protected override void OnAcceptCommand()
		{
			// An invalid form moves focus to the first bad field and ends the chain before any
			// upload starts.
			Observable.Start(() => Validate())
					  .Do(_ => SetFocusToFirstInvalidFiled())
					  .Where(isValid => isValid)
					  .Do(_ => IsLoading = true)
					  .Do(_ => RegisterUserErrorHandler())
					  .Select(_ => UploadFile())
					  .Switch()
					  .SubscribeUISafe(
						  documentInfoOperation =>
						  {
							  // A null result, produced when the upload threw, falls into the
							  // error branch.
							  if (documentInfoOperation?.IsSuccessful == true)
							  {
								  CreatedDocument = documentInfoOperation.Result;
								  SaveRecentLocation();
								  UpdateRecentProfileTemplate();
								  CloseDialogSafe(true);
							  }
							  else
							  {
								  // Failed and FailedNd statuses show the server's message; any
								  // other outcome, including null, shows the generic format with
								  // the file name, e.g. "C:\in\memo.msg" gives "memo.msg".
								  var statusMessage =
									  documentInfoOperation.NullCheck(j => j.Status == OperationStatus.Failed || j.Status == OperationStatus.FailedNd) ? documentInfoOperation.StatusMessage : String.Format(Resources.FailedUploadFileMessageFormat, Path.GetFileName(filePath));
								  MessageProvider.ShowError(statusMessage);
							  }

							  // Cleared in both branches so the form is usable again after a
							  // failed attempt.
							  IsLoading = false;
							  UnregisterUserErrorHandler();
						  },
						  Logger)
					  .DisposeWith(this);
		}

		/// <summary>
		/// The Catch turns an exception into a logged null result, so the subscriber shows an error
		/// message instead of the pipeline terminating.
		/// </summary>
		private IObservable<OperationResult<DocumentInfo>> UploadFile()
		{
			return Observable.Start(() =>
							 {
								 var populatedDirectory = NavigationTreeViewModel.PopulatedDirectory.NullCheck(i => i.Model);

								 // Unlike the multi-file dialog, both trailing flags are passed as
								 // false.
								 return EchoingServiceAdapter.UploadFile(filePath,
																		 FileName.Trim(),
																		 populatedDirectory,
																		 AttributesData,
																		 emailInfo?.ToEmailMetadata(),
																		 emailInfo?.SentDate,
																		 false,
																		 false);
							 })
							 .Catch<OperationResult<DocumentInfo>, Exception>(ex =>
							 {
								 Logger.Log(ex, true, false);
								 return Observable.Return<OperationResult<DocumentInfo>>(null);
							 });
		}

		private void SaveRecentLocation()
		{
			RecentLocationsHelper.SaveRecentLocation(Logger,
													 NavigationTreeViewModel.PopulatedDirectory.Model,
													 CabinetInfo,
													 AttributesData,
													 PathGeneratorHelper.ConvertPathItemsToSolidPath(AddressBarItems),
													 (cabinetId, parentAttributeValue, childAttributeValue) => CabinetManagementAdapter.AddWorkspaceToRecentByProfile(cabinetId, parentAttributeValue, childAttributeValue),
													 location => NdFileExplorerAdapter.UpdateRecentLocation(location));
			NavigationSettingsHelper.SaveNavigationLocation(NavigationTreeViewModel.PopulatedDirectory, NdFileExplorerAdapter, Logger);
		}

		private void RegisterUserErrorHandler()
		{
			if (userErrorHandler == null)
			{
				userErrorHandler = UserError.RegisterHandler(_ => Observable.Return(RecoveryOptionResult.CancelOperation));
			}
		}

		public void UnregisterUserErrorHandler()
		{
			userErrorHandler?.Dispose();
			userErrorHandler = null;
		}
	}
}
