/*
 * Queues email saves as background processes and builds clipboard link lists from storage items,
 * as private helpers of the add-in. Each save method wraps its work in a local saveProcessAction
 * that takes an operation id. It hands that action to AddProcessesToProcessesDictionary together
 * with the documents, and none of these methods calls the action directly. The inspector and
 * file-explorer saves check authentication, read stored email location metadata and call
 * OutlookBackgroundSave. Their finally blocks record active process data and release the message
 * or document on every exit path. Quick file save tries a silent save first, then falls back to a
 * dialog or resets suggested locations, and the link helpers append DocumentLinkInfo entries to a
 * list the caller owns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Helpers;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Client.OutlookAddIn.Infrastructure;
using ZentaNor.Client.OutlookAddIn.InspectorWrappers;
using ZentaNor.Client.OutlookAddIn.Properties;
using ZentaNor.Client.OutlookAddIn.Messages;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.EmailManagement.Communication.Adapters;
using ZentaNor.EmailManagement.Communication.Common.Models.EmailMessages;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.OutlookAddIn
{
    public partial class OutlookAddIn : OfficeAddInBase
    {
        #region Private methods

        /// <summary>
        /// Registers the save of a message opened in an inspector; the saving and release happen
        /// inside the closure, not when this method returns.
        /// </summary>
        private void SaveMessageFromInspector(string ndItemId, List<IOutlookDocumentForSaving> outlookDocumentsList, Action postSaveAction, object outlookMessage)
        {
            void saveProcessAction(string operationId)
            {
                // Decides what is passed to ReleaseEmail in finally: it stays true after a save,
                // after NotExist and after an exception, and becomes false only for an
                // unauthenticated client or the Processing state.
                var doUnmark = true;
                try
                {
                    // Without authentication nothing is saved, but the finally block still records
                    // process data, releases the email and runs postSaveAction.
                    if (!PlatformConnectionStateProvider.IsClientAuthenticated())
                    {
                        doUnmark = false;
                        return;
                    }

                    var result = ndFileExplorerAdapter.GetEmailLocationsMetadata(ndItemId);
                    // Only Processing and NotExist end the action here; any other state falls
                    // through and saves to result.Locations.
                    switch (result.ObtainState)
                    {
                        case ObtainEmailLocationsState.Processing:
                            TracingHelper.WriteIfEnabled($"Metadata to save email is related to other user. ndItemId: {ndItemId}");
                            doUnmark = false;
                            return;
                        // NotExist only logs and returns, leaving doUnmark true, so the email is
                        // still released with unmarking.
                        case ObtainEmailLocationsState.NotExist:
                            LogMetadataSaveDoesntExist(ndItemId);
                            return;
                    }

                    // The operationId ties this background save to the process that was registered
                    // for these documents.
                    OutlookBackgroundSave(result.Locations, outlookDocumentsList, RetainProfileAttributesMode.Value, operationId, true);
                }
                catch (Exception exception)
                {
                    // Exceptions are logged and swallowed, so the cleanup in finally still runs
                    // and nothing escapes the process action.
                    ExceptionLogger.Handle(exception);
                }
                finally
                {
                    // Runs on every exit path, including both early returns, so active process
                    // data is always written for this list.
                    SaveOutlookMessagesActiveProcessesData(outlookDocumentsList);

                    // The email is released before postSaveAction is invoked, so the caller's
                    // callback runs after the release.
                    ReleaseEmail(outlookMessage, ndItemId, doUnmark);
                    postSaveAction?.Invoke();
                }
            }

            // postSaveAction goes to the registration as well as being invoked at the end of the
            // closure.
            AddProcessesToProcessesDictionary(outlookDocumentsList, saveProcessAction, postSaveAction);
        }

        /// <summary>
        /// Same flow as the inspector save, but cleanup deletes the location metadata and disposes
        /// the file-explorer Document instead of releasing an Outlook message.
        /// </summary>
        private void SaveMessageFromFileExplorer(string ndItemId, List<IOutlookDocumentForSaving> outlookDocumentsList, Action postSaveAction, Document document)
        {
            void saveProcessAction(string operationId)
            {
                var doUnmark = true;

                try
                {
                    if (!PlatformConnectionStateProvider.IsClientAuthenticated())
                    {
                        doUnmark = false;
                        return;
                    }

                    var result = ndFileExplorerAdapter.GetEmailLocationsMetadata(ndItemId);
                    switch (result.ObtainState)
                    {
                        case ObtainEmailLocationsState.Processing:
                            TracingHelper.WriteIfEnabled($"Metadata to save email is related to other user. EmailId: {ndItemId}");
                            doUnmark = false;
                            return;
                        case ObtainEmailLocationsState.NotExist:
                            LogMetadataSaveDoesntExist(ndItemId);
                            return;
                    }

                    OutlookBackgroundSave(result.Locations, outlookDocumentsList, RetainProfileAttributesMode.Value, operationId, true);
                }
                catch (Exception exception)
                {
                    ExceptionLogger.Handle(exception);
                }
                finally
                {
                    SaveOutlookMessagesActiveProcessesData(outlookDocumentsList);
                    // Metadata is deleted only while doUnmark is still true; an unauthenticated
                    // client or the Processing state leaves it in place.
                    if (doUnmark)
                    {
                        ndFileExplorerAdapter.DeleteEmailLocationsMetadata(ndItemId);
                    }

                    // The document is disposed on every exit path of the closure, so once passed
                    // in it belongs to this process.
                    document.Dispose();
                    postSaveAction?.Invoke();
                }
            }

            AddProcessesToProcessesDictionary(outlookDocumentsList, saveProcessAction, postSaveAction);
        }

        private EditAttachmentsResult EditAndSaveAttachmentsFromFileExplorer(IList<AttachmentViewModel> attachmentsViewModels, string attachmentsContainer)
        {
            return RenameAndConvertAttachments(attachmentsViewModels, attachmentsContainer);
        }

        /// <summary>
        /// parameter must be a Tuple of the attachment list and a string, or the cast throws; the
        /// archive also uses the attachmentsContainer field, which is not part of the tuple.
        /// </summary>
        private Task<bool> DownloadParticularAttachmentsArchiveByTask(object parameter)
        {
            var parameters = (Tuple<List<AttachmentModel>, string>)parameter;
            return TaskFactoryHelper.StartNew(() => CreateAttachmentArchive(parameters.Item1, parameters.Item2, attachmentsContainer));
        }

        private void QuickFileSaveMessage(
            IList<IOutlookDocumentForSaving> mailItems,
            Dictionary<IDocument, IList<IDocument>> mailsWithAttachments,
            Action updateSavedFileNameForSingleDocumentAction,
            LocationWithInternalId location,
            ProfileAttributesMode retainAttributesMode,
            Action onSaveCanceled,
            Action<IList<IOutlookDocumentForSaving>> alignEmailSelectedItems,
            bool usePrivateSecurityTemplate = false)
        {
            void saveProcessAction(string operationId)
            {
                try
                {
                    if (PlatformConnectionStateProvider.IsClientAuthenticated())
                    {
                        // The silent save receives the documents as IDocument; its callback pushes
                        // the initialization message before starting the background save, then
                        // records process data and disposes the attachment documents.
                        var silentResult = TrySaveOutlookDocumentsSilently(mailItems.OfType<IDocument>().ToList(), location, retainAttributesMode,
                                                                           // we have to post messages when save process is added so synchronous delegate is needed here
                                                                           progressLocationForSaving =>
                                                                           {
                                                                               globalEvents.Push(new SavingProcessInitializedMessage(mailItems, new List<LocationModel> { progressLocationForSaving }));

                                                                               OutlookBackgroundSave(new List<LocationModel> { progressLocationForSaving }, mailItems, retainAttributesMode, operationId, true);
                                                                               SaveOutlookMessagesActiveProcessesData(mailItems);
                                                                               // Disposal happens inside the callback, so it takes
                                                                               // place only when the silent save invokes the
                                                                               // callback.
                                                                               DisposeOutlookDocumentsWithAttachments(mailsWithAttachments);
                                                                           }, usePrivateSecurityTemplate);

                        // A Failed silent save opens the save dialog only while integration is
                        // enabled; when integration is disabled, Failed ends here with nothing
                        // more done.
                        if (silentResult == SilentSaveResult.Failed && !PlatformConnectionStateProvider.IsIntegrationDisabled())
                        {
                            var saveDialogModel = new SaveOutlookMessagesDialogModel(mailsWithAttachments);

                            // On the dialog path, active process data is recorded per document
                            // through the callback rather than once for the whole list.
                            Save(saveDialogModel, location, usePrivateSecurityTemplate, retainAttributesMode,
                                 updateSavedFileNameForSingleDocumentAction, (outlookDocument) => { SaveOutlookMessageActiveProcessesData(outlookDocument); },
                                 onSaveCanceled, alignEmailSelectedItems);
                        }
                        else if (silentResult == SilentSaveResult.InvalidLocation)
                        {
                            // With an empty mailItems list, FirstOrDefault and ?. pass null
                            // recipients info instead of throwing.
                            var suggestedEmailAddress = emailHelper.GetFirstSuggestedEmailAddressFromOutlookDocument(mailItems.FirstOrDefault()?.OutlookMessageRecipientsInfo);

                            MessageProvider.ShowError(
                                Resources.SuggestedLocationNotFound,
                                containsHtml: false,
                                showPopupNotifications: false);
                            // After the error is shown, suggestions tied to the first suggested
                            // address are reset.
                            globalEvents.Push(new ResetSuggestiveLocationsMessage(suggestedEmailAddress));
                        }
                    }
                    else
                    {
                        // If the client is not authenticated, nothing is saved; the suggestions
                        // are reset and a logout message is pushed.
                        var suggestedEmailAddress = emailHelper.GetFirstSuggestedEmailAddressFromOutlookDocument(mailItems.FirstOrDefault()?.OutlookMessageRecipientsInfo);

                        globalEvents.Push(new ResetSuggestiveLocationsMessage(suggestedEmailAddress));
                        globalEvents.Push(new LogoutMessage());
                    }
                }
                catch (Exception exception)
                {
                    ExceptionLogger.Handle(exception);
                }
                finally
                {
                    // The finished message is pushed on every path, including exceptions, so
                    // listeners always see the quick file end.
                    globalEvents.Push(new QuickFileProcessFinishedMessage());
                }
            }

            // ToList passes a new list to the registration, and no postSaveAction is supplied for
            // quick file.
            AddProcessesToProcessesDictionary(mailItems.ToList(), saveProcessAction);
        }

        private void ShowClipboardLinksForAttachments(List<DocumentLinkInfo> documentLinks, List<StorageItemInfo> model)
        {
            // Each item makes one cabinetManagementAdapter.GetItemInfo call and waits for its
            // Result; Identifier stays null when that result or its DocInfo is null, and a blank
            // Extension is derived from ItemType.
            documentLinks.AddRange(model.Select(i => new DocumentLinkInfo
                                                     {
                                                         Id = i.Id,
                                                         Identifier = cabinetManagementAdapter.GetItemInfo(i.Id, i.ItemType).Result?.DocInfo?.Id,
                                                         Name = i.Name,
                                                         Extension = !string.IsNullOrWhiteSpace(i.Extension)
                                                                         ? i.Extension
                                                                         : StorageItemInfo.TranslateExtensionFromItemType(i.ItemType)
                                                     }));
        }

        private void ShowClipboardLinksForDocuments(
            List<DocumentLinkInfo> documentLinks,
            List<StorageItemVersionInfo> model,
            NDDocumentModel sourceItemModel)
        {
            // Version is filled only when the source model has specific versions selected and is
            // otherwise null; Identifier, name and label come from each version entry.
            documentLinks.AddRange(model.Select(v => new DocumentLinkInfo
                                                     {
                                                         Identifier = v.StorageItem.Identifier,
                                                         Name = v.StorageItem.Name,
                                                         Extension = v.Extension,
                                                         Version = sourceItemModel.AreSpecificVersionSelected
                                                                       ? v.VersionNumber
                                                                       : (int?)null,
                                                         VersionLabel = v.VersionLabel
                                                     }));
        }

        /// <summary>
        /// Overload for attachment entries: name and extension come from the storage item, and no
        /// Id or version is set.
        /// </summary>
        private void ShowClipboardLinksForAttachments(List<DocumentLinkInfo> documentLinks, List<StorageItemAttacmentInfo> model)
        {
            documentLinks.AddRange(model.Select(v => new DocumentLinkInfo
            {
                Identifier = v.StorageItem.Identifier,
                Name = v.StorageItem.Name,
                Extension = v.StorageItem.Extension
            }));
        }

        private void ShowSecuredClipboardLinksForDocuments(List<DocumentLinkInfo> documentLinks, List<StorageItemVersionInfo> list, NDDocumentModel model)
        {
            // Secured links always carry the version number and the model's cabinet id; the nested
            // initializer sets IsRevoked on the SecuredLinkInfo object the new link already holds
            // rather than assigning a new one.
            documentLinks.AddRange(list.Select(v => new DocumentLinkInfo
                                                    {
                                                        Identifier = v.StorageItem.Identifier,
                                                        Id = v.StorageItem.Id,
                                                        Name = v.StorageItem.Name,
                                                        Extension = v.Extension,
                                                        Version = v.VersionNumber,
                                                        VersionLabel = v.VersionLabel,
                                                        IsSecuredLink = true,
                                                        DocumentCabinetId = model.CabinetId,
                                                        SecuredLinkInfo = { IsRevoked = v.DeliveryRevoked }
                                                    }));
        }

        private void ShowSecuredClipboardLinksForAttachments(List<DocumentLinkInfo> documentLinks, List<StorageItemAttacmentInfo> list, NDDocumentModel model)
        {
            // Secured attachment links use version 0 and the model's cabinet id, and set no
            // revocation state.
            documentLinks.AddRange(list.Select(i => new DocumentLinkInfo
                                                    {
                                                        Identifier = i.StorageItem.Identifier,
                                                        Id = i.StorageItem.Id,
                                                        Name = i.StorageItem.Name,
                                                        Extension = i.StorageItem.Extension,
                                                        Version = 0,
                                                        IsSecuredLink = true,
                                                        DocumentCabinetId = model.CabinetId
                                                    }));
        }
        #endregion
    }
}
