/*
 * Handles saving Outlook messages and their attachments through the add-in's dialogs. It builds
 * save dialog view models, shows the save-messages dialog, starts background save operations and
 * disposes each saved document once its first-stage work has finished. ShowSaveDialog links these
 * steps. It listens for FirstStageCompletedMessage events that belong to operations it started,
 * and it tracks the operation ids still open for each document in a shared dictionary. It queues
 * finished documents into a blocking collection, which StartDisposeTask consumes on a background
 * task. Both public Save overloads go through ShowSaveDialog, and Startup and Shutdown start and
 * stop the attachment worker.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using DecoratorAddin;

using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Common.Models.Messages;
using ZentaNor.Client.OutlookAddIn.InspectorWrappers;
using ZentaNor.Client.OutlookAddIn.Messages;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Decorators.Contract;
using ZentaNor.EmailManagement.Communication;
using ZentaNor.IoC;
using ZentaNor.Rest.Contracts;

using LocationModel = ZentaNor.Client.Common.Contracts.Models.LocationModel;
using RecentLocationStorageInfo = ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo;
using RetainProfileAttributeMode = ZentaNor.Client.Common.Contracts.Infrastructure.RetainProfileAttributeMode;
using SaveOutlookMessagesDialogModel = ZentaNor.Client.Common.Contracts.Models.SaveOutlookMessagesDialogModel;
using SaveDialogResult = ZentaNor.Client.Common.Contracts.Models.SaveDialogResult;
using DocumentTypeFilterItem = ZentaNor.Client.Common.Contracts.Models.DocumentTypeFilterItem;

namespace ZentaNor.Client.OutlookAddIn
{
	public partial class OutlookAddIn : OfficeAddInBase
	{
		/// <summary>
		/// Builds a save view model for a single document and turns off email-producing menu items
		/// and local browsing. Suggested locations are loaded only when the document is an
		/// OutlookDocument; for any other document, SuggestedLocationsLoadingData stays null. A
		/// non-null customNavigationPath makes the model ignore the location when a path is present
		/// and validate only after the path is processed.
		/// </summary>
		private SaveDialogViewModel PrepareSaveViewModel(IDocument document, List<string> customNavigationPath)
		{
			SaveDialogViewModel saveDialogViewModel = container.Resolve<SaveDialogViewModel>();

			SuggestedLocationsLoadingData suggestedLocationsLoadingData = null;
			if (document is OutlookDocument outlookDocument)
			{
				suggestedLocationsLoadingData = new SuggestedLocationsLoadingData(emailHelper.GetFirstSuggestedEmailAddressFromOutlookDocument(outlookDocument.OutlookMessageRecipientsInfo), RetainProfileAttributesMode.Value);
			}

			saveDialogViewModel.BrowserViewModel.NavigationTreeViewModel.SuggestedLocationsLoadingData = suggestedLocationsLoadingData;
			saveDialogViewModel.BrowserViewModel.NavigationTreeViewModel.ShowEmailProducingMenuItems = false;
			// Clears any selected item and the type filter, so the list opens unselected and
			// unfiltered.
			saveDialogViewModel.BrowserViewModel.NdItemsListViewModel.SelectedItem = null;
			saveDialogViewModel.BrowserViewModel.NdItemsListViewModel.DocumentTypeFilter = string.Empty;
			saveDialogViewModel.BrowserViewModel.NdItemsListViewModel.CustomColumnsViewType = CustomColumnsViewType.EmailsAndDocumentsView;
			saveDialogViewModel.BrowserViewModel.NdItemsListViewModel.ShowEmailProducingMenuItems = false;
			saveDialogViewModel.BrowserViewModel.SearchViewModel.ShowExtendedDocumentTypesFiltersOnAdvancedSearch = true;
			saveDialogViewModel.ShowBrowseLocal = false;
			saveDialogViewModel.UseDefaultEmailProfile = true;

			// The same list instance goes to CreateSaveModel and to SupportedFileTypes, so both
			// see the one filter built from the document's file name.
			var supportedFileTypes = new List<DocumentTypeFilterItem>
			{
				CreateDocumentTypeFilter(document.FileName)
			};

			saveDialogViewModel.Model = new SaveModelObserver(fileNameValidator, CreateSaveModel(document, supportedFileTypes), customNavigationPath)
			{
				SupportedFileTypes = supportedFileTypes,
				CustomNavigationPath = customNavigationPath,
				IgnoreLocationIfPathPresents = customNavigationPath != null,
				PerformValidationAfterPathProcessing = customNavigationPath != null,
			};

			return saveDialogViewModel;
		}

		/// <summary>
		/// Location metadata is deleted only for filed emails, but the COM object is released in
		/// both cases.
		/// </summary>
		private void ReleaseEmail(object outlookMessage, string emailId, bool isEmailFiled)
		{
			if (isEmailFiled)
			{
				ndFileExplorerAdapter.DeleteEmailLocationsMetadata(emailId);
			}

			marshalWrapper.ReleaseComObject(outlookMessage);
		}

		/// <summary>
		/// Stores the tree path of the first filing location as the default navigation location.
		/// Nothing is stored when the list is empty or when the path is null or whitespace.
		/// </summary>
		private void SaveLocationPathAsLastUse(IList<LocationModel> filingLocations)
		{
			if (filingLocations.Any())
			{
				var locationPath = filingLocations.FirstOrDefault().NullCheck(i => i.TreeLocationPath);

				if (!string.IsNullOrWhiteSpace(locationPath))
				{
					ndFileExplorerAdapter.SetDefaultNavigationLocation(locationPath);
				}
			}
		}

		/// <summary>
		/// Stops at the first document whose name, without its extension, fails subject validation.
		/// An empty list returns true.
		/// </summary>
		private bool ValidateDocumentNames(List<IDocument> documentItems)
		{
			foreach (IDocument document in documentItems)
			{
				string emailSubjectWithoutExtension = MailSubjectHelper.GetEmailNameWithoutExtension(document.FileName);
				if (!MailSubjectHelper.ValidateSubject(emailSubjectWithoutExtension, false, out _))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Runs the whole save-messages flow. initializeAction runs before the model is assigned.
		/// updateSavedFileNameForSingleDocumentAction renames only in the single-item case.
		/// preDisposeDocumentsAction runs before documents are disposed. After the dialog closes,
		/// either onSaveCanceled or alignEmailSelectedItems is called, depending on the result.
		/// </summary>
		private void ShowSaveDialog(SaveOutlookMessagesDialogModel saveModel, RetainProfileAttributeMode retainProfileAttributeMode,
			Action<string, SaveOutlookMessagesDialogViewModel> initializeAction,
			Action<string> updateSavedFileNameForSingleDocumentAction,
			Action<IOutlookDocumentForSaving> preDisposeDocumentsAction = null,
			Action onSaveCanceled = null,
			Action<List<string>, List<string>> alignEmailSelectedItems = null)
		{
			ExceptionLogger.Process(() =>
			{
				string emialAddressForSuggestiveLocations = string.Empty;
				// First() needs at least one entry in OutlookItemsWithAttachments; an empty
				// dictionary throws here, inside ExceptionLogger.Process.
				IOutlookDocumentForSaving outlookFirstItemFromSaveModel =
					saveModel.OutlookItemsWithAttachments.First().Key as IOutlookDocumentForSaving;
				if (outlookFirstItemFromSaveModel != null)
				{
					emialAddressForSuggestiveLocations =
						emailHelper.GetFirstSuggestedEmailAddressFromOutlookDocument(outlookFirstItemFromSaveModel.OutlookMessageRecipientsInfo);
				}

				var tasks = new List<Task>();
				var operationIds = new ConcurrentBag<string>();
				// The null seed makes the dispose loop run at least once. If no save was ever
				// started, that first pass sees documentStatuses empty, completes adding, and the
				// loop ends.
				var documentsToDispose = new BlockingCollection<IOutlookDocumentForSaving>() { null };
				// Maps each selected document to the operation ids whose first stage is still
				// running for it. AddOrUpdate appends an id when the same document is selected by
				// more than one save.
				var documentStatuses = new ConcurrentDictionary<IOutlookDocumentForSaving, List<string>>();
				// Reacts only to completion events for operations started from this dialog. The
				// subscription is disposed once every task in the tasks list has finished.
				IDisposable firstStageCompletedSubscription = globalEvents.Of<FirstStageCompletedMessage>()
					.Where(message => operationIds.Contains(message.OperationId))
					.SubscribeSafe(message => { ProcessFirstStageCompletedMessage(message, documentStatuses, documentsToDispose); },
						ExceptionLogger);

				SaveOutlookMessagesDialogViewModel viewModel = container.Resolve<SaveOutlookMessagesDialogViewModel>();
				// Built once, so the same list is passed to both
				// SaveOutlookMessagesActiveProcessesData calls.
				var attachmentsListForRegistration = saveModel.OutlookItemsWithAttachments.Select(i => i.Key)
						.OfType<IOutlookDocumentForSaving>().ToList();

				try
				{
					initializeAction(emialAddressForSuggestiveLocations, viewModel);
					viewModel.LocationsManagementViewModel.SelectedLocationsViewModel.IsForNewDocument = true;
					viewModel.Model = saveModel;
					// Each time the dialog invokes this callback, a saving-initialized message is
					// pushed and a new background save is registered and added to tasks.
					viewModel.Initialize(outlookMessagesDialogModel =>
					{
						globalEvents.Push(new SavingProcessInitializedMessage(outlookMessagesDialogModel.SelectedDocuments
								.OfType<IOutlookDocumentForSaving>().ToList(),
							outlookMessagesDialogModel.SelectedLocations));

						// The rename runs only when there is exactly one Outlook item and that
						// main item itself is selected, not just its attachments.
						if (outlookMessagesDialogModel.OutlookItemsWithAttachments.Count == 1 && updateSavedFileNameForSingleDocumentAction != null)
						{
							IDocument outlookMessageDocument = outlookMessagesDialogModel.OutlookItemsWithAttachments.First().Key;
							if (outlookMessagesDialogModel.SelectedDocuments.Contains(outlookMessageDocument))
							{
								// main document is selected
								updateSavedFileNameForSingleDocumentAction(MailSubjectHelper.GetEmailNameWithoutExtension(outlookMessageDocument.FileName));
							}
						}

						// The operation id is added to the filter, and the documents are recorded
						// in documentStatuses, before OutlookBackgroundSave starts. This order
						// lets a completion message for that id pass the filter and find its
						// entries.
						Task saveTask = RegisterSaveProcess(operationId =>
						{
							operationIds.Add(operationId);
							List<IOutlookDocumentForSaving> selectedDocuments = outlookMessagesDialogModel.SelectedDocuments.OfType<IOutlookDocumentForSaving>().ToList();
							foreach (IOutlookDocumentForSaving document in selectedDocuments)
							{
								documentStatuses.AddOrUpdate(document,
									new List<string> { operationId },
									(outlookDocument, list) =>
									{
										list.Add(operationId);
										return list;
									});
							}

							OutlookBackgroundSave(outlookMessagesDialogModel.SelectedLocations, selectedDocuments,
								retainProfileAttributeMode,
								operationId);
						});

						tasks.Add(saveTask);
					});

					// Called with false before the modal dialog and with true in finally, so the
					// two calls pair up even if showing the dialog throws.
					SaveOutlookMessagesActiveProcessesData(attachmentsListForRegistration, false);
					DialogFactory.ShowDialog<SaveOutlookMessagesWindow>(viewModel);
				}
				finally
				{
					SaveOutlookMessagesActiveProcessesData(attachmentsListForRegistration, true);
					// A Canceled result invokes onSaveCanceled. Any other result reports the
					// selected documents' identifiers and the selected locations' filing container
					// ids.
					if (viewModel.SaveResult == SaveDialogResult.Canceled)
					{
						onSaveCanceled?.Invoke();
					}
					else
					{
						alignEmailSelectedItems?.Invoke(
							viewModel.Model.SelectedDocuments.OfType<IOutlookDocumentForSaving>().Select(x =>
							{
								return x.DocumentIdentifier;
							}).ToList(),
							viewModel.Model.SelectedLocations.Select(x => x.FilingContainerId).ToList());
					}

					viewModel.Dispose();

					marshalWrapper.ForcePerformGarbageCollection();

					// The dispose task starts only after the dialog closes and is part of
					// Task.WhenAll. The completion subscription therefore stays alive until every
					// save and the disposal have finished; its disposal is observed on
					// asyncScheduler.
					tasks.Add(StartDisposeTask(documentsToDispose, documentStatuses, saveModel, preDisposeDocumentsAction));
					Observable.ObserveOn(Task.WhenAll(tasks).ToObservable(), asyncScheduler)
						.SubscribeSafe(_ => { firstStageCompletedSubscription.Dispose(); }, ExceptionLogger);
				}
			});
		}

		/// <summary>
		/// Removes the finished operation id from the document's list. When the list becomes empty,
		/// or the document had no entry, the entry is removed and the document is queued for
		/// disposal. Example: D maps to [A, B]; message A leaves [B] and D stays; message B empties
		/// the list, so D is queued.
		/// </summary>
		private void ProcessFirstStageCompletedMessage(FirstStageCompletedMessage message,
			ConcurrentDictionary<IOutlookDocumentForSaving, List<string>> documentStatuses,
			BlockingCollection<IOutlookDocumentForSaving> documentsToDispose)
		{
			documentStatuses.TryGetValue(message.Document, out List<string> documentOperationIds);
			documentOperationIds?.Remove(message.OperationId);

			if (documentOperationIds == null || !documentOperationIds.Any())
			{
				documentStatuses.TryRemove(message.Document, out documentOperationIds);
				documentsToDispose.Add(message.Document);
			}
		}

		/// <summary>
		/// Consumes queued documents until completion, disposing each one and removing it from the
		/// save model. After the loop it calls preDisposeAction on every remaining item and
		/// attachment, then disposes them all with DisposeOutlookDocumentsWithAttachments.
		/// </summary>
		private Task StartDisposeTask(BlockingCollection<IOutlookDocumentForSaving> documentsToDispose,
			ConcurrentDictionary<IOutlookDocumentForSaving, List<string>> documentStatuses,
			SaveOutlookMessagesDialogModel saveModel,
			Action<IOutlookDocumentForSaving> preDisposeAction)
		{
			return Task.Run(() =>
			{
				// GetConsumingEnumerable blocks while the queue is empty, so the loop waits for
				// completion messages until CompleteAdding is called.
				foreach (IOutlookDocumentForSaving document in documentsToDispose.GetConsumingEnumerable())
				{
					// Skips the null seed, and skips a document that was given a new operation
					// after it was queued.
					if (document != null && !documentStatuses.ContainsKey(document))
					{
						preDisposeAction?.Invoke(document);

						document.Dispose();
						// A top-level item is removed as a key; otherwise the document is removed
						// from the first attachment list that contains it. Removing it keeps the
						// final sweep from disposing it a second time.
						if (saveModel.OutlookItemsWithAttachments.ContainsKey(document))
						{
							saveModel.OutlookItemsWithAttachments.Remove(document);
						}
						else
						{
							foreach (KeyValuePair<IDocument, IList<IDocument>> kv in saveModel.OutlookItemsWithAttachments)
							{
								if (kv.Value.Remove(document))
								{
									break;
								}
							}
						}
					}

					// Checked after every item, the null seed included. Adding completes once no
					// document has an open operation.
					if (documentStatuses.IsEmpty)
					{
						documentsToDispose.CompleteAdding();
					}
				}

				foreach (KeyValuePair<IDocument, IList<IDocument>> kv in saveModel.OutlookItemsWithAttachments)
				{
					// The as-casts yield null for documents that are not
					// IOutlookDocumentForSaving, and that null is what preDisposeAction receives.
					preDisposeAction?.Invoke(kv.Key as IOutlookDocumentForSaving);
					foreach (IDocument outlookAttachment in kv.Value)
					{
						preDisposeAction?.Invoke(outlookAttachment as IOutlookDocumentForSaving);
					}
				}

				DisposeOutlookDocumentsWithAttachments(saveModel.OutlookItemsWithAttachments);
			});
		}

		/// <summary>
		/// The comparison is ordinal and case-sensitive, so "Report" against "report" counts as a
		/// change.
		/// </summary>
		private bool IsAttachmentNameChanged(AttachmentViewModel viewModel)
		{
			string modifiedName = viewModel.UserModifiedAttachmentNameWithoutExtension;
			string originalName = viewModel.Model.AttachmentNameWithoutExtension;

			return !modifiedName.Equals(originalName, StringComparison.Ordinal);
		}

		/// <summary>
		/// Saves the attachment under its new name into a freshly created unique folder, so
		/// identical names from different saves do not collide. For example, "Invoice" and "pdf"
		/// give "Invoice.pdf" inside that folder. The original index is recorded both as the
		/// original index and as the desired index.
		/// </summary>
		private AttachmentEditInfo SaveAttachment(object outlookItem, Microsoft.Office.Interop.Outlook.Attachment originalAttachment, string attachmentName,
			string attachmentExtension)
		{
			string documentNewName = string.Join(".", attachmentName, attachmentExtension);
			string uniqueFolderInAttachmentsFolder = adapter.CreateUniqueFolderInAttachmentsFolder();
			string attachmentFullPath = Path.Combine(uniqueFolderInAttachmentsFolder, documentNewName);

			originalAttachment.SaveAsFile(attachmentFullPath);

			return new AttachmentEditInfo
			{
				DisplayName = documentNewName,
				LocalFileName = attachmentFullPath,
				OriginalAttachment = originalAttachment,
				OriginalItemIndex = originalAttachment.Index,
				OriginalAttachmentName = originalAttachment.DisplayName,
				OriginalAttachmentMetaData = emailAttachmentsRegistrationHelper.GetNdAttachmentMetaData(outlookItem,
					originalAttachment.DisplayName),
				DesiredAttachmentIndex = originalAttachment.Index,
			};
		}

		/// <summary>
		/// Writes the message to tracing and also logs it as an exception that carries the email
		/// id.
		/// </summary>
		private void LogMetadataSaveDoesntExist(string emailId)
		{
			string metadataSaveMessage = $"Metadata to save email doesn't exist. EmailId: {emailId}";
			TracingHelper.WriteIfEnabled(metadataSaveMessage);
			ExceptionLogger.Log(new Exception(metadataSaveMessage));
		}

		/// <summary>
		/// Reads the two settings on a background task, then invalidates the ribbon and mail-reader
		/// controls so they are redrawn using the new values.
		/// </summary>
		private void LoadShowExtOutlookFeaturesRegistryKey()
		{
			TaskFactoryHelper.StartNew(() =>
			{
				showExtOutlookFeatures = Adapter.GetShowExtOutlookFeatures();
				allowFolderViewUpdate = Adapter.GetAllowFolderViewUpdate();

				// Require re-apply the buttons state
				outlookRibbonControlsInvalidationHelper.InvalidateLoadingLabels();
				outlookRibbonControlsInvalidationHelper.InvalidateEditSubjectAndAccessTogleButtonBox();
				outlookRibbonControlsInvalidationHelper.InvalidatePrivateAccessCheckbox();
				outlookRibbonControlsInvalidationHelper.InvalidateMainRibbonSubjectField();
				outlookRibbonControlsInvalidationHelper.InvalidateMainRibbon();

				outlookRibbonControlsInvalidationHelper.InvalidateMailReaderPrivateAccessCheckbox();
				outlookRibbonControlsInvalidationHelper.InvalidateMailReaderRibbonSubjectField();
				outlookRibbonControlsInvalidationHelper.InvalidateMailReaderRibbon();

				outlookRibbonControlsInvalidationHelper.InvalidateSendAndFileGroup();

				// The Access check for edits and shared emails needs to occur on a background thread
				globalEvents.Push(new SelectedItemChangeMessage());
			});
		}

		/// <summary>
		/// The cancellation source and the save-process dictionary are created before the worker
		/// starts and before the settings load.
		/// </summary>
		protected override void Startup()
		{
			base.Startup();
			closeOutlookCancelationToken = new CancellationTokenSource();
			saveProcesses = new ConcurrentDictionary<string, Task>();
			downloadAttachWorker.Start(3);
			LoadShowExtOutlookFeaturesRegistryKey();
		}

		/// <summary>
		/// The attachment worker is stopped before base shutdown runs.
		/// </summary>
		protected override void Shutdown()
		{
			downloadAttachWorker.Stop();
			base.Shutdown();
		}


		/// <summary>
		/// Uses the current RetainProfileAttributesMode.Value both for the save and for the
		/// suggested locations. It passes no pre-dispose, cancel or selection-alignment callbacks.
		/// </summary>
		public void Save(SaveOutlookMessagesDialogModel saveModel, RecentLocationStorageInfo initialLocation, bool shouldApplyPrivateAccessSecurityTemplate,
			Action<string> updateSavedFileNameForSingleDocumentAction)
		{
			ShowSaveDialog(saveModel, RetainProfileAttributesMode.Value,
				(emailAddressForSuggestiveLocations, viewModel) =>
				{
					viewModel.Initialize(new SuggestedLocationsLoadingData(emailAddressForSuggestiveLocations, RetainProfileAttributesMode.Value), initialLocation,
						shouldApplyPrivateAccessSecurityTemplate);
				}, updateSavedFileNameForSingleDocumentAction);
		}

		/// <summary>
		/// Shows the workspace picker. Suggested locations are loaded unless the mode is
		/// DoNotRetain. The method returns null unless the dialog result is true.
		/// </summary>
		public RecentLocationStorageInfo ShowSelectWorkspaceDialog(string suggestiveLocationsEmailAddress)
		{
			SelectWorkspaceToFilingViewModel viewModel = container.Resolve<SelectWorkspaceToFilingViewModel>();
			viewModel.UseBeginWithSearch = false;
			viewModel.IncludeClosedItems = false;

			if (RetainProfileAttributesMode.Value != RetainProfileAttributeMode.DoNotRetain)
			{
				viewModel.InitializeViewModel(suggestiveLocationsEmailAddress);
			}

			bool? result = DialogFactory.ShowDialog<AddWorkspaceWindow>(viewModel);
			if (result.HasValue && result.Value)
			{
				return new RecentLocationStorageInfo(viewModel.AddedItem?.Id, viewModel.AddedItem?.Identifier, viewModel.AddedItem?.Name, (int)viewModel.AddedItem.ItemType, 
					viewModel.GetSelectedWorkspacePath(), viewModel.SelectWorkspaceRetainedAttributesViewModel.RetainedRecentLocationStorageInfo?.CabinetId, 
					viewModel.SelectWorkspaceRetainedAttributesViewModel.RetainedRecentLocationStorageInfo?.ProfileAttributeValues,
					viewModel.GetSelectedWorkspaceTreeViewPath(), true, viewModel.IsEditProfileRequired);
			}

			return null;
		}

		/// <summary>
		/// Same as the simpler overload, but the caller chooses the retain mode and may supply the
		/// pre-dispose, cancel and selection-alignment callbacks.
		/// </summary>
		public virtual void Save(SaveOutlookMessagesDialogModel saveModel, RecentLocationStorageInfo initialLocation, bool shouldApplyPrivateAccessSecurityTemplate,
			RetainProfileAttributeMode retainProfileAttributeMode,
			Action<string> updateSavedFileNameForSingleDocumentAction, Action<IOutlookDocumentForSaving> preDisposeDocumentsAction,
			Action onSaveCanceled = null,
			Action<List<string>, List<string>> alignEmailSelectedItems = null)
		{
			ShowSaveDialog(saveModel, retainProfileAttributeMode, (emailAddressForSuggestiveLocations, viewModel) =>
			{
				viewModel.Initialize(new SuggestedLocationsLoadingData(emailAddressForSuggestiveLocations, retainProfileAttributeMode), initialLocation,
					shouldApplyPrivateAccessSecurityTemplate);
			}, updateSavedFileNameForSingleDocumentAction, preDisposeDocumentsAction, onSaveCanceled, alignEmailSelectedItems);
		}
	}
}
