/*
 * Runs the dialog that saves Outlook messages and their attachments to filing locations, and
 * disposes each document only once every background save using it has reported its first stage as
 * done. ShowSaveDialog links the dialog's save callback to RegisterSaveProcess and
 * OutlookBackgroundSave, and records the operation ids for each document in a shared dictionary. A
 * FirstStageCompletedMessage subscription removes those ids and queues documents whose lists empty
 * out, and StartDisposeTask drains that queue on a worker thread. Other helpers stamp a
 * filing-location user property on saved messages, and Startup begins background loading of
 * feature settings, which then refreshes ribbon controls.
 */
namespace ZentaNor.Client.OutlookAddIn
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Reactive.Linq;
	using System.Reactive.Threading.Tasks;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows.Forms;

	using global::Interop.Redemption;

	using global::Microsoft.Office.Interop.Outlook;

	using ZentaNor.Client.AddIn;
	using ZentaNor.Client.Common;
	using ZentaNor.Client.Common.Constants;
	using ZentaNor.Client.Common.Contracts.Constants;
	using ZentaNor.Client.Common.Contracts.Infrastructure;
	using ZentaNor.Client.Common.Contracts.Interfaces;
	using ZentaNor.Client.Common.Contracts.Models;
	using ZentaNor.Client.Common.Infrastructure;
	using ZentaNor.Client.Common.Infrastructure.Tracing;
	using ZentaNor.Client.Common.Models.Messages;
	using ZentaNor.Client.OutlookAddIn.InspectorWrappers;
	using ZentaNor.Client.OutlookAddIn.Messages;
	using ZentaNor.Client.Presentation.Infrastructure;
	using ZentaNor.Client.Presentation.Properties;
	using ZentaNor.Client.Presentation.Tools;
	using ZentaNor.Client.Presentation.ViewModels;
	using ZentaNor.Client.Presentation.Views;
	using ZentaNor.Constants.Enumerations;
	using ZentaNor.Decorators;
	using ZentaNor.Decorators.xPressUser32;
	using ZentaNor.EmailManagement.FilingIndicator;

	using Action = System.Action;
	using Application = global::Microsoft.Office.Interop.Outlook.Application;
	using Attachment = global::Microsoft.Office.Interop.Outlook.Attachment;
	using Exception = System.Exception;
	using MailItem = global::Microsoft.Office.Interop.Outlook.MailItem;
	using TableOperator = global::Microsoft.Office.Interop.Outlook.TableOperator;
	using ViewSwitchEventArgs = global::Microsoft.Office.Interop.Outlook.ViewSwitchEventArgs;

	/// <summary>
	/// Main add-in class.
	/// </summary>
	public partial class OutlookAddIn : OfficeAddInBase
	{
		private void ShowSaveDialog(SaveOutlookMessagesDialogModel saveModel, RetainProfileAttributeMode retainProfileAttributeMode, Action<string, SaveOutlookMessagesDialogViewModel> initializeAction, Action<string> updateSavedFileNameForSingleDocumentAction, Action<IOutlookDocumentForSaving> preDisposeDocumentsAction = null, Action onSaveCanceled = null, Action<List<string>, List<string>> alignEmailSelectedItems = null)
		{
			ExceptionLogger.Process(() =>
						{
							var emailAddressForSuggestiveLocations = string.Empty;
							// First() needs at least one item; the suggested address comes only
							// from the first key, and only when it is an OutlookDocument,
							// otherwise it stays empty.
							var messageWithAttachments = saveModel.OutlookItemsWithAttachments.First();
							if (messageWithAttachments.Key is OutlookDocument outlookDocument)
							{
								emailAddressForSuggestiveLocations =
										emailHelper.GetFirstSuggestedEmailAddressFromOutlookDocument(outlookDocument.OutlookMessageRecipientsInfo);
							}

							var tasks = new List<Task>();
							var operationIds = new ConcurrentBag<string>();
							// The null entry ensures the consuming loop in StartDisposeTask runs
							// at least once, so it can see an empty documentStatuses and call
							// CompleteAdding even when no save was ever started, for example on
							// cancel.
							var documentsToDispose = new BlockingCollection<IOutlookDocumentForSaving> { null };
							var documentStatuses =
									new ConcurrentDictionary<IOutlookDocumentForSaving, List<string>>();

							// globalEvents carries messages from every save, so only messages
							// whose operation id was registered by this dialog are handled.
							var firstStageCompletedSubscription = globalEvents.Of<FirstStageCompletedMessage>().Where(
									message => operationIds.Contains(message.OperationId)).SubscribeSafe(
									message => ProcessFirstStageCompletedMessage(message, documentStatuses, documentsToDispose),
									ExceptionLogger);

							var viewModel = container.Resolve<SaveOutlookMessagesDialogViewModel>();
							// These keys are marked as being in an active save process before the
							// dialog opens, and unmarked in the finally block.
							var firstDocumentENW = saveModel.OutlookItemsWithAttachments.Select(i => i.Key).OfType<IOutlookDocumentForSaving>().ToList();
							try
							{
								initializeAction(emailAddressForSuggestiveLocations, viewModel);

								viewModel.LocationsManagementViewModel.SelectedLocationsViewModel.IsForNewDocument = true;
								viewModel.Model = saveModel;
								viewModel.Initialize(outlookMessagesDialogModel =>
									{
										// The saved-file-name callback fires only when there is
										// exactly one top-level item and that item is selected.
										if (outlookMessagesDialogModel.OutlookItemsWithAttachments.Count == 1
											&& updateSavedFileNameForSingleDocumentAction != null)
										{
											var firstMessage = outlookMessagesDialogModel.OutlookItemsWithAttachments.First().Key;
											if (outlookMessagesDialogModel.SelectedDocuments.Contains(firstMessage))
											{
												updateSavedFileNameForSingleDocumentAction(
													MailSubjectHelper.GetEmailNameWithoutExtension(firstMessage.FileName));
											}
										}

										var task = RegisterSaveProcess(
											operationId =>
												{
													// The id and per-document entries are recorded
													// before OutlookBackgroundSave starts, so a
													// completion message for this operation always finds
													// its id.
													operationIds.Add(operationId);

													var documents = outlookMessagesDialogModel.SelectedDocuments
														.OfType<IOutlookDocumentForSaving>()
														.ToList();

													foreach (var document in documents)
													{
														// A document saved twice keeps both ids, e.g. [A,
														// B], so it is not disposed until both operations
														// complete.
														documentStatuses.AddOrUpdate(document, new List<string> { operationId }, (outlookDocument, list) =>
															{
																list.Add(operationId);
																return list;
															});
													}

													OutlookBackgroundSave(
														outlookMessagesDialogModel.SelectedLocations,
														documents,
														retainProfileAttributeMode,
														operationId);
												});

										tasks.Add(task);
									});

								SaveOutlookMessagesActiveProcessesData(firstDocumentENW);
								DialogFactory.ShowDialog<SaveOutlookMessagesWindow>(viewModel);
							}
							finally
							{
								// Runs even if showing the dialog throws, so the active-process
								// marks are cleared and disposal is still scheduled.
								SaveOutlookMessagesActiveProcessesData(firstDocumentENW, true);

								if (viewModel.SaveResult == SaveDialogResult.Cancel)
								{
									onSaveCanceled?.Invoke();
								}
								else
								{
									// For any result other than Cancel, the callback gets the
									// identifiers of the selected documents and the container ids
									// of the chosen locations.
									alignEmailSelectedItems?.Invoke(viewModel.Model.SelectedDocuments.OfType<IOutlookDocumentForSaving>().Select(x => x.DocumentIdentifier).ToList(),
									    viewModel.Model.SelectedLocations.Select(x => x.FilingContainerId).ToList());
								}

								viewModel.Dispose();
								marshalWrapper.ForcePerformGarbageCollection();

								// The subscription stays alive until every registered save task
								// and the dispose task have finished; it is then disposed on
								// asyncScheduler.
								tasks.Add(StartDisposeTask(documentsToDispose, documentStatuses, saveModel, preDisposeDocumentsAction));
								Task.WhenAll(tasks).ToObservable().ObserveOn(asyncScheduler).SubscribeSafe(
										_ => firstStageCompletedSubscription.Dispose(),
										ExceptionLogger);
							}
						});
		}

		/// <summary>
		/// Removes the completed operation id. With [A, B], message A leaves [B] and nothing more
		/// happens; message B empties the list, so the document is untracked and queued. An
		/// untracked document (null list) is queued at once.
		/// </summary>
		private void ProcessFirstStageCompletedMessage(FirstStageCompletedMessage message, ConcurrentDictionary<IOutlookDocumentForSaving, List<string>> documentStatuses, BlockingCollection<IOutlookDocumentForSaving> documentsToDispose)
		{
			documentStatuses.TryGetValue(message.Document, out var list);
			list?.Remove(message.OperationId);

			if (list == null || !list.Any())
			{
				documentStatuses.TryRemove(message.Document, out list);
				documentsToDispose.Add(message.Document);
			}
		}

		private Task StartDisposeTask(BlockingCollection<IOutlookDocumentForSaving> documentsToDispose, ConcurrentDictionary<IOutlookDocumentForSaving, List<string>> documentStatuses, SaveOutlookMessagesDialogModel saveModel, Action<IOutlookDocumentForSaving> preDisposeAction)
		{
			return Task.Run(() =>
					{
						// Blocks until an item arrives and ends only after CompleteAdding, which
						// is called once no document has pending operations.
						foreach (var documentToDispose in documentsToDispose.GetConsumingEnumerable())
						{
							// Skips the null sentinel and any document that is still tracked.
							if (documentToDispose != null && !documentStatuses.ContainsKey(documentToDispose))
							{
								preDisposeAction?.Invoke(documentToDispose);

								documentToDispose.Dispose();
								// A disposed document is removed from the model, either as a
								// top-level key or from the first attachment list that contains
								// it, so the final bulk disposal does not touch it again.
								if (saveModel.OutlookItemsWithAttachments.ContainsKey(documentToDispose))
								{
									saveModel.OutlookItemsWithAttachments.Remove(documentToDispose);
								}
								else
								{
									foreach (var pair in saveModel.OutlookItemsWithAttachments)
									{
										if (pair.Value.Remove(documentToDispose))
										{
											break;
										}
									}
								}
							}

							if (documentStatuses.IsEmpty)
							{
								documentsToDispose.CompleteAdding();
							}
						}

						// Whatever remains in the model, such as unselected items, gets the
						// pre-dispose callback and is then disposed in bulk; the as casts can pass
						// null to the callback.
						foreach (var documentToDispose in saveModel.OutlookItemsWithAttachments)
						{
							preDisposeAction?.Invoke(documentToDispose.Key as IOutlookDocumentForSaving);
							foreach (var attachmentToDispose in documentToDispose.Value)
							{
								preDisposeAction?.Invoke(attachmentToDispose as IOutlookDocumentForSaving);
							}
						}
						DisposeOutlookDocumentsWithAttachments(saveModel.OutlookItemsWithAttachments);
					});
		}

		private bool IsAttachmentNameChanged(AttachmentViewModel viewModel)
		{
			// Ordinal comparison is case-sensitive, so "Report" against "report" counts as a
			// change.
			return !viewModel.UserModifiedAttachmentNameWithoutExtension.Equals(
					viewModel.Model.AttachmentNameWithoutExtension,
					StringComparison.Ordinal);
		}

		private AttachmentEditInfo SaveAttachment(Attachment originalAttachment, string attachmentName, string attachmentExtension)
		{
			// E.g. "Invoice" and "pdf" become "Invoice.pdf". A fresh unique folder keeps
			// attachments with the same name from overwriting each other.
			var displayName = string.Join(".", attachmentName, attachmentExtension);
			var localFileName = Path.Combine(adapter.CreateUniqueFolderInAttachmentsFolder(), displayName);
			originalAttachment.SaveAsFile(localFileName);

			// The original and desired indexes both start at the attachment's current index.
			return new AttachmentEditInfo
			{
				DisplayName = displayName,
				LocalFileName = localFileName,
				OriginalAttachment = originalAttachment,
				OriginalItemIndex = originalAttachment.Index,
				DesiredAttachmentIndex = originalAttachment.Index
			};
		}

		private void AddFilingLocationToOutlookDocument(OutlookDocument document, string filedLocationInfo)
		{
			var outlookMessage = document?.GetMessageObject();

			// Does nothing when there is no message object, when the item's properties may not be
			// modified, or when the message was never saved to Outlook.
			if (outlookMessage == null || !CheckIfEmailPropertiesCanBeModified(outlookMessage))
			{
				return;
			}

			if (!document.WasMessagePreviouslySavedToOutlook())
			{
				return;
			}

			UserProperty userProperties = null;
			UserProperties userPropertiesCollection = null;
			try
			{
				// Updates the existing "NdLocation" property if there is one, otherwise adds it as
				// a string property, then saves the message.
				userProperties = emailHelper.GetCustomUserPropertyFromMail(outlookMessage, "NdLocation");

				if (userProperties != null)
				{
					userProperties.Value = filedLocationInfo;
				}
				else
				{
					userPropertiesCollection = emailHelper.GetUserPropertiesCollection(outlookMessage);
					userProperties = emailHelper.AddStringCustomUserPropertyToCollection(userPropertiesCollection, "NdLocation", filedLocationInfo);
				}

				emailHelper.SaveMessageItem(outlookMessage);
			}
			catch (Exception e)
			{
				ExceptionLogger.Log(e);
			}
			finally
			{
				// Either COM reference may still be null here, e.g. the collection when the
				// property already existed.
				marshalWrapper.ReleaseComObject(userPropertiesCollection);
				marshalWrapper.ReleaseComObject(userProperties);
			}
		}

		private bool CheckIfEmailPropertiesCanBeModified(dynamic outlookItem)
		{
			var canPropertiesBeModified = true;
			// An empty or null message class leaves the item modifiable; otherwise an item is
			// blocked when its class contains "ENTERPRISEVAULT" in any letter case, or when the
			// content-class property can be read.
			string itemType = outlookItem.MessageClass;
			if (!string.IsNullOrEmpty(itemType))
			{
				canPropertiesBeModified = !itemType.ToUpper().Contains("ENTERPRISEVAULT") &&
									  !IsPidNameMapiPropertyPresent(outlookItem);
			}

			return canPropertiesBeModified;
		}

		private bool IsPidNameMapiPropertyPresent(dynamic outlookItem)
		{
			var result = false;
			try
			{
				// The property counts as present only when GetProperty succeeds; any exception is
				// treated as absent.
				var propertyAccessor = outlookItem.PropertyAccessor;
				propertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/content-class/0x0000001F");

				result = true;
			}
			catch (Exception)
			{
				result = false;
			}

			return result;
		}

		private void AddFilingLocationToOutlookDocument(
			IOutlookDocumentForSaving document,
			LocationModel location,
			Dictionary<LocationModel, RecentLocationStorageInfo> locationsMapping)
		{
			var outlookDocument = document as OutlookDocument;
			// Only OutlookDocument instances with a saved-location entry for this location get the
			// property.
			if (outlookDocument == null ||
				!locationsMapping.TryGetValue(location, out var savedLocationData))
			{
				return;
			}

			AddFilingLocationToOutlookDocument(outlookDocument, GetFiledLocationInfo(savedLocationData.Path, savedLocationData.StorageItemInfo.Name));
		}

		private string GetFiledLocationInfo(string fullPaht, string locationName)
		{
			var locationPath = PathGeneratorHelper.RemovePathElements(fullPaht, 1, true, true);

			// Falls back to the "path unavailable" caption when trimming leaves only whitespace or
			// nothing.
			if (string.IsNullOrWhiteSpace(locationPath))
			{
				locationPath = Presentation.Properties.Resources.PathUnavailableCaption;
			}

			return string.Format(Properties.Resources.FiledLocationFormat, locationName, locationPath);
		}

		private void LogMetadataSaveDoesntExist(string emailId)
		{
			// Written both to tracing and to the exception log as a new exception.
			var errorMessage = $"Metadata to save email doesn't exist. EmailId: {emailId}";
			TracingHelper.WriteIfEnabled(errorMessage);

			ExceptionLogger.Log(new Exception(errorMessage));
		}

		private void LoadShowExtOutlookFeaturesRegistryKey()
		{
			// Reads the two settings off the calling thread, then invalidates ribbon controls so
			// their callbacks pick up the new values, and pushes a selection-change message so
			// selection-dependent state is recomputed.
			taskFactoryHelper.StartNew(() =>
				{
					showExtOutlookFeatures = Adapter.GetShowExtOutlookFeatures();
					allowFolderViewUpdate = Adapter.GetAllowFolderViewUpdate();

					outlookRibbonControlsInvalidationHelper.InvalidateLoadingLabels();

					outlookRibbonControlsInvalidationHelper.InvalidateEditSubjectAndAccessTogleButtonBox();
					outlookRibbonControlsInvalidationHelper.InvalidatePrivateAccessCheckbox();
					outlookRibbonControlsInvalidationHelper.InvalidateMainRibbonSubjectField();
					outlookRibbonControlsInvalidationHelper.InvalidateMainRibbon();

					outlookRibbonControlsInvalidationHelper.InvalidateMailReaderPrivateAccessCheckbox();
					outlookRibbonControlsInvalidationHelper.InvalidateMailReaderRibbonSubjectField();
					outlookRibbonControlsInvalidationHelper.InvalidateMailReaderRibbon();

					outlookRibbonControlsInvalidationHelper.InvalidateSendAndFileGroup();

					globalEvents.Push(new SelectedItemChangeMessage());
				});
		}

		#region OfficeAddInBase methods

		/// <summary>
		/// Makes initialization of the Add-in:
		/// 1) loading features registry keys
		/// 2) initialization components.
		/// </summary>
		protected override void Startup()
		{
			base.Startup();

			// Created here, before anything that depends on the cancellation source or the
			// save-process dictionary runs.
			closeOutlookCancelationToken = new CancellationTokenSource();
			saveProcesses = new ConcurrentDictionary<string, Task>();

			downloadAttachWorker.Start(3);

			LoadShowExtOutlookFeaturesRegistryKey();
		}

		/// <summary>
		/// This method is called when add-in is terminated. Called to free resources.
		/// </summary>
		protected override void Shutdown()
		{
			// The download worker is stopped before the base shutdown runs.
			downloadAttachWorker.Stop();

			base.Shutdown();
		}

		#endregion OfficeAddInBase methods

		public void Save(SaveOutlookMessagesDialogModel saveModel, bool shouldApplyPrivateAccessSecurityTemplate, Action<string> updateSavedFileNameForSingleDocumentAction)
		{
			// Uses the current retain-profile mode and loads suggested locations for the address
			// ShowSaveDialog derived; no pre-dispose, cancel or alignment callbacks are passed.
			ShowSaveDialog(saveModel, RetainProfileAttributesMode.Value, (emailAddressForSuggestiveLocations, viewModel) =>
			{
				viewModel.Initialize(new SuggestedLocationsLoadingData(emailAddressForSuggestiveLocations, RetainProfileAttributesMode.Value), null, shouldApplyPrivateAccessSecurityTemplate);
			}, updateSavedFileNameForSingleDocumentAction);
		}
	}
}
