/*
 * Drives a location-selection dialog that uploads one or more files, each possibly carrying email
 * metadata, into the directory picked in the navigation tree. Initialize must run first: it stores
 * the path-to-EmailInfo map, pre-fills the name box only when there is a single file, and hands
 * the file sizes to the base dialog. On accept, validation runs off the UI thread and, if it
 * passes, user-error prompts are auto-cancelled while UploadFiles uploads each file and builds a
 * per-path result map. That map is published on the UI thread, recent location and profile
 * template are recorded if any file succeeded, and the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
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
	public class NdClickUploadFilesContainerSelectionDialogViewModel: BaseContainerSelectionDialogViewModel
	{
		private readonly IFileInfoHelper fileInfoHelper;

		/// <summary>
		/// Holds the active UserError registration; null means none is registered, which keeps at
		/// most one handler alive.
		/// </summary>
		private IDisposable userErrorHandler;
		/// <summary>
		/// Keys are local file paths and also the keys of the result map; a null EmailInfo uploads
		/// the file without email metadata or sent date.
		/// </summary>
		private IDictionary<string, EmailInfo> uploadFilesInfo;
		/// <summary>
		/// Paths listed here are skipped by the upload loop and reported afterwards with a
		/// FilesTooBig status.
		/// </summary>
		private IEnumerable<String> filesToExlude;
		private Boolean hasMultipleFilesForUploading;
		/// <summary>
		/// Forwarded unchanged as the last argument of every upload call.
		/// </summary>
		private Boolean deleteFilesAfterUploading;

		public NdClickUploadFilesContainerSelectionDialogViewModel(IEchoingServiceAdapter adapter,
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
		/// Keyed by file path; a null value means uploading that file threw and the exception was
		/// logged.
		/// </summary>
		public Dictionary<string, OperationResult<DocumentInfo>> UploadFileOperationResults { get; private set; }

		/// <summary>
		/// Precondition: uploadFilesInfo holds at least one entry, because the single-file branch
		/// calls First() and would throw on an empty map.
		/// </summary>
		public void Initialize(IDictionary<String, EmailInfo> uploadFilesInfo, Boolean deleteFilesAfterUploading)
		{
			this.uploadFilesInfo = uploadFilesInfo;
			this.deleteFilesAfterUploading = deleteFilesAfterUploading;
			this.AutomationIdPrefix = "NdClickUploadFilesContainerSelectionDialog_";
			this.hasMultipleFilesForUploading = uploadFilesInfo.Count() > 1;
			// With several files the box stays empty, since each file is later named from its own
			// path rather than from this field.
			this.FileName = !hasMultipleFilesForUploading ? fileInfoHelper.GetFileNameWithoutExtension(uploadFilesInfo.First().Key) : String.Empty;
			this.InitializeVisualParameters(Resources.SelectLocationDialogTitle, Resources.SaveButtonCaption, true, true);
			// Maps each path to the size the helper reports, e.g. {"a.msg": 2048}, so the base
			// dialog can work with the sizes of the files.
			SetFilesData(uploadFilesInfo.ToDictionary(uploadFileInfo => uploadFileInfo.Key, uploadFileInfo => fileInfoHelper.GetFileSize(uploadFileInfo.Key)));
			InitializeProfileSubscriptions();
		}

		protected override void LoadDialogContent()
		{
			// Runs on a background scheduler so reading navigation settings and loading the tree
			// do not block the UI thread.
			Observable.Start(() =>
			{
				var settings = NavigationSettingsHelper.GetNavigationSettings(EchoingServiceAdapter, Logger);
				NavigationTreeViewModel.LoadNavigationItems(settings.WEPPSaveNavigation, null, null, false, false);
				IsFileNameFocused = true;
			});
		}

		protected override void OnAcceptCommand()
		{
			// If validation fails, focus moves to the first invalid field and the Where stops the
			// chain, so nothing is uploaded and no handler is registered.
			Observable.Start(() => Validate())
					  .Do(_ => SetFocusToFirstInvalidFiled())
					  .Where(isvalid => isvalid)
					  .Do(_ => IsLoading = true)
					  .Do(_ => RegisterUserErrorHandler())
					  .Select(_ => UploadFiles())
					  .Switch()
					  .SubscribeUISafe(uploadFilesOperation =>
									   {
										   this.UploadFileOperationResults = uploadFilesOperation;
										   // A null value marks a file whose upload threw, so it
										   // counts as not successful.
										   if (uploadFilesOperation.Any(i => i.Value?.IsSuccessful ?? false))
										   {
											   SaveRecentLocation();
											   UpdateRecentProfileTemplate();
										   }

										   // The dialog closes with true even if every file
										   // failed; callers must inspect
										   // UploadFileOperationResults for per-file outcomes.
										   CloseDialogSafe(true);
										   UnregisterUserErrorHandler();
									   },
									   this.Logger,
									   _ => UnregisterUserErrorHandler())
					  .DisposeWith(this);
		}

		private IObservable<Dictionary<String, OperationResult<DocumentInfo>>> UploadFiles()
		{
			return Observable.Start(() =>
			{
				var result = new Dictionary<String, OperationResult<DocumentInfo>>();
				// Resolved once, so every file goes to the same destination directory.
				var populatedDirectory = this.NavigationTreeViewModel.PopulatedDirectory.NullCheck(i => i.Model);
				foreach (var uploadFileInfo in filesToExlude == null ? uploadFilesInfo : uploadFilesInfo.Where(i => !filesToExlude.Contains(i.Key)))
				{
					try
					{
						// Several files keep their own names, e.g. "C:\in\memo.msg" becomes
						// "memo"; a single file uses the name typed by the user, trimmed of
						// surrounding spaces.
						var uploadFileName = hasMultipleFilesForUploading ? Path.GetFileNameWithoutExtension(uploadFileInfo.Key) : FileName.Trim();
						var emailInfo = uploadFileInfo.Value;
						var operationResult = EchoingServiceAdapter.UploadFile(uploadFileInfo.Key, uploadFileName, populatedDirectory, AttributesData, emailInfo?.ToEmailMetadata(), emailInfo?.SentDate, true, this.deleteFilesAfterUploading);
						result.Add(uploadFileInfo.Key, operationResult);
					}
					catch (Exception ex)
					{
						this.Logger.Log(ex, true, false);
						result.Add(uploadFileInfo.Key, null);
					}
				}

				if (filesToExlude?.Any() == true)
				{
					foreach (var fileToExclude in filesToExlude)
					{
						result.Add(fileToExclude, new OperationResult<DocumentInfo> {Status = OperationStatus.FilesTooBig, StatusMessage = Common.Contracts.Properties.Resources.FileTooBigForDestinationError}
						);
					}
				}

				return result;
			});
		}

		private void SaveRecentLocation()
		{
			RecentLocationsHelper.SaveRecentLocation(this.Logger,
													 this.NavigationTreeViewModel.PopulatedDirectory.Model,
													 this.CabinetInfo,
													 this.AttributesData,
													 PathGeneratorHelper.ConvertPathItemsToSolidPath(this.AddressBarItems),
													 (cabinetId, parentAttributeValue, childAttributeValue) => this.CabinetManagementAdapter.AddWorkspaceToRecentByProfile(cabinetId, parentAttributeValue, childAttributeValue),
													 location => this.NdFileExplorerAdapter.UpdateRecentLocation(location));
			NavigationSettingsHelper.SaveNavigationLocation(this.NavigationTreeViewModel.PopulatedDirectory, this.NdFileExplorerAdapter, Logger);
		}

		private void RegisterUserErrorHandler()
		{
			if (this.userErrorHandler == null)
			{
				// Answers every UserError raised during the upload with CancelOperation, so no
				// recovery prompt waits on the user.
				this.userErrorHandler = UserError.RegisterHandler(_ => Observable.Return(RecoveryOptionResult.CancelOperation));
			}
		}

		private void UnregisterUserErrorHandler()
		{
			userErrorHandler?.Dispose();
			userErrorHandler = null;
		}
	}
}
