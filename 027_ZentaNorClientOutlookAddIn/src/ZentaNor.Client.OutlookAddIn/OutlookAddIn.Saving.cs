using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Client.OutlookAddIn.DTO;
using ZentaNor.Client.OutlookAddIn.Helpers;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Client.OutlookAddIn.Messages;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.EmailManagement.OutlookUtilities;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;
using Exception = System.Exception;
using LocationModel = ZentaNor.Client.Common.Contracts.Models.LocationModel;
using RecentLocationStorageInfo = ZentaNor.Client.Common.Contracts.Models.RecentLocationStorageInfo;
using RetainProfileAttributeMode = ZentaNor.Client.Common.Contracts.Infrastructure.RetainProfileAttributeMode;
using SaveOutlookMessagesDialogModel = ZentaNor.Client.Common.Contracts.Models.SaveOutlookMessagesDialogModel;

namespace ZentaNor.Client.OutlookAddIn
{
    /// <summary>
    /// The Outlook add-in's save of Outlook items, written from its callers (the ribbon's Save button, ThisAddIn's Send and File,
    /// the explorer's drops) and from the first-commit pieces it joins (ShowSaveDialog, GetDocumentInfoForOutlookItem,
    /// SearchDuplicates, TryToSaveAs, GetDocumentError, the attachments logic): each item is written out of Outlook to the
    /// file of the document the client creates for it, then uploaded; the e-mail gets its filing properties and the documents
    /// saved together are linked.
    /// </summary>
    public partial class OutlookAddIn
    {
        private readonly ConcurrentDictionary<string, bool> itemsInSaveProcess = new ConcurrentDictionary<string, bool>();
        private readonly Lazy<bool> preserveAttachmentMarkup;
        private bool showExtOutlookFeatures;
        private bool allowFolderViewUpdate;
        private CancellationTokenSource closeOutlookCancelationToken = new CancellationTokenSource();
        private ConcurrentDictionary<string, Task> saveProcesses = new ConcurrentDictionary<string, Task>();
        private List<int> attachedElementsStartingFromPdf = new List<int>();

        /// <summary>Saves the items selected in an explorer, or the item of an inspector (the ribbon's context), through the save dialog.</summary>
        public void SaveItems(object context)
        {
            Dictionary<IDocument, IList<IDocument>> items = context is Inspector inspector
                ? GetItemsAsOutlookDocuments(new[] { (object)inspector.CurrentItem })
                : context is Explorer explorer ? GetSelectedItemsAsOutlookDocuments(explorer) : new Dictionary<IDocument, IList<IDocument>>();

            if (items.Count == 0)
            {
                return;
            }

            int uploadLimit = Adapter.GetOutlookEmailUploadLimit();
            if (uploadLimit != 0 && items.Count > uploadLimit)
            {
                MessageProvider.ShowError(string.Format(Properties.Resources.EmailLimitExceeded, uploadLimit));
                DisposeOutlookDocumentsWithAttachments(items);
                return;
            }

            Save(new SaveOutlookMessagesDialogModel(items), null, false, null);
        }

        /// <summary>The items selected in the explorer as documents to save, each e-mail with its attachments.</summary>
        public Dictionary<IDocument, IList<IDocument>> GetSelectedItemsAsOutlookDocuments(Explorer explorer)
        {
            Selection selection = null;
            try
            {
                selection = explorer.Selection;
                var selectedItems = new List<object>();
                for (int i = 1; i <= selection.Count; i++)
                {
                    selectedItems.Add(selection[i]);
                }

                return GetItemsAsOutlookDocuments(selectedItems);
            }
            finally
            {
                marshalWrapper.ReleaseComObject(selection);
            }
        }

        /// <summary>
        /// The save of the e-mails dropped on a location of the navigation tree (quick file): the save dialog opens on that
        /// location with the add-in's retained profile mode.
        /// </summary>
        public void StartQuickFileProcess(IDictionary<IDocument, IList<IDocument>> mailsWithAttachments, RecentLocationStorageInfo location,
            RetainProfileAttributeMode retainProfileAttributeMode, bool shouldApplyPrivateAccessSecurityTemplate,
            Action<string> updateSavedFileNameForSingleDocumentAction, Action onSaveCanceled,
            Action<List<string>, List<string>> alignEmailSelectedItems)
        {
            globalEvents.Push(new QuickFileProcessStartedMessage());
            try
            {
                Save(new SaveOutlookMessagesDialogModel(new Dictionary<IDocument, IList<IDocument>>(mailsWithAttachments)), location,
                    shouldApplyPrivateAccessSecurityTemplate, retainProfileAttributeMode, updateSavedFileNameForSingleDocumentAction,
                    null, onSaveCanceled, alignEmailSelectedItems);
            }
            finally
            {
                globalEvents.Push(new QuickFileProcessFinishedMessage());
            }
        }

        /// <summary>Saves an attachment dropped on a location of the navigation tree, through the save dialog opened on it.</summary>
        public void TrySaveAttachmentSilently(OutlookAttachmentDocument document, RecentLocationStorageInfo location)
        {
            var items = new Dictionary<IDocument, IList<IDocument>> { { document, new List<IDocument>() } };
            Save(new SaveOutlookMessagesDialogModel(items), location, false, null);
        }

        /// <summary>
        /// Saves the e-mail that was sent with "Send and File" (ThisAddIn calls this once it is in the sent items): to the
        /// locations chosen in the Send and File dialog, kept under the e-mail's ZentaNor id.
        /// </summary>
        public void SaveEmail(object item, UserProperty ndItemIdProperty, UserProperty shouldBeSavedToNdProperty, Action postSaveAction)
        {
            string emailId = ndItemIdProperty?.Value as string;
            bool shouldBeSavedToNd = shouldBeSavedToNdProperty?.Value is bool value && value;

            RegisterSaveProcess(operationId =>
            {
                var documents = new List<IOutlookDocumentForSaving>();
                var isEmailFiled = false;
                try
                {
                    if (!shouldBeSavedToNd || string.IsNullOrEmpty(emailId))
                    {
                        return;
                    }

                    ObtainEmailLocationsResult locationsResult = ndFileExplorerAdapter.GetEmailLocationsMetadata(emailId);
                    switch (locationsResult?.ObtainState)
                    {
                        case ObtainEmailLocationsState.Successful:
                            documents.Add(CreateOutlookDocument(item));
                            SaveOutlookMessagesActiveProcessesData(documents, false);
                            isEmailFiled = OutlookBackgroundSave(locationsResult.Locations, documents,
                                RetainProfileAttributesMode.Value, operationId);
                            break;
                        case ObtainEmailLocationsState.DataEmpty:
                        case null:
                            LogMetadataSaveDoesntExist(emailId);
                            break;
                        default:
                            TracingHelper.WriteIfEnabled($"Metadata to save email is not for the current user. EmailId: {emailId}");
                            break;
                    }
                }
                finally
                {
                    SaveOutlookMessagesActiveProcessesData(documents, true);
                    marshalWrapper.ReleaseComObject(ndItemIdProperty);
                    marshalWrapper.ReleaseComObject(shouldBeSavedToNdProperty);
                    ReleaseEmail(item, emailId, isEmailFiled);
                    postSaveAction?.Invoke();
                }
            });
        }

        /// <summary>Stops attaching documents to the e-mail of the container (its inspector or inline response closed).</summary>
        public void CancelAttachingFiles(IAttachmentsContainer attachmentsContainer)
        {
            downloadAttachWorker.ForEach(request => request.Owners.Remove(attachmentsContainer));
        }

        // Runs a save in the background under a new operation id; Outlook's closing cancels the saves not started.
        private Task RegisterSaveProcess(Action<string> saveAction)
        {
            string operationId = Guid.NewGuid().ToString("N");
            Task task = Task.Factory.StartNew(() => ExceptionLogger.Process(() => saveAction(operationId)),
                closeOutlookCancelationToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            saveProcesses[operationId] = task;
            task.ContinueWith(_ => saveProcesses.TryRemove(operationId, out Task _), TaskScheduler.Default);
            return task;
        }

        // The items being saved (so that a second save of one waits for the first), registered at the start and taken off at the end.
        private void SaveOutlookMessagesActiveProcessesData(IEnumerable<IOutlookDocumentForSaving> documents, bool isFinished)
        {
            foreach (IOutlookDocumentForSaving document in documents.Where(d => !string.IsNullOrEmpty(d?.DocumentIdentifier)))
            {
                if (isFinished)
                {
                    itemsInSaveProcess.TryRemove(document.DocumentIdentifier, out _);
                }
                else
                {
                    itemsInSaveProcess[document.DocumentIdentifier] = true;
                }
            }
        }

        private void DisposeOutlookDocumentsWithAttachments(IDictionary<IDocument, IList<IDocument>> outlookItemsWithAttachments)
        {
            foreach (KeyValuePair<IDocument, IList<IDocument>> item in outlookItemsWithAttachments.ToList())
            {
                foreach (IDisposable attachment in item.Value.OfType<IDisposable>())
                {
                    attachment.Dispose();
                }

                (item.Key as IDisposable)?.Dispose();
            }

            outlookItemsWithAttachments.Clear();
        }

        /// <summary>
        /// Saves the documents to each location: the client creates the document (an e-mail with its metadata, or a file),
        /// the item is written to its file (the first stage, after which Outlook's item may be let go) and uploaded.
        /// Answers whether every document reached every location.
        /// </summary>
        private bool OutlookBackgroundSave(IList<LocationModel> locations, List<IOutlookDocumentForSaving> documents,
            RetainProfileAttributeMode retainProfileAttributeMode, string operationId)
        {
            var errors = new List<KeyValuePair<LocationModel, IList<DocumentError>>>();
            var savedDocuments = new List<DocumentSaveData>();

            foreach (LocationModel location in locations)
            {
                var locationErrors = new List<DocumentError>();
                foreach (IOutlookDocumentForSaving document in documents)
                {
                    DocumentError error = SaveToLocation(location, document, operationId, savedDocuments);
                    if (error != null)
                    {
                        locationErrors.Add(error);
                    }

                    // The quick file progress bar (HorizontalProgressBarViewModel) counts the e-mail done for this location.
                    globalEvents.Push(new Common.Contracts.Models.Messages.MailItemProcessedMessage
                    {
                        Id = document.DocumentIdentifier,
                        Locaitons = new List<string> { location.SelectedDirectoryModel?.Id }
                    });
                }

                if (locationErrors.Any())
                {
                    errors.Add(new KeyValuePair<LocationModel, IList<DocumentError>>(location, locationErrors));
                }
            }

            documentLinkingHelper.LinkSavedEmailsAndAttachments(savedDocuments);
            SetFilingProperties(locations, documents, savedDocuments);
            SaveLocationPathAsLastUse(locations);

            if (errors.Any())
            {
                container.Resolve<INotifyUploadFailedAdapter>()?.ShowUploadErrors(errors);
            }

            return !errors.Any();
        }

        private DocumentError SaveToLocation(LocationModel location, IOutlookDocumentForSaving document, string operationId,
            List<DocumentSaveData> savedDocuments)
        {
            try
            {
                OperationResult<DuplicationSearchResult> duplicates = SearchDuplicates(location, document, operationId);
                if (duplicates?.Result?.HasDuplicate == true)
                {
                    return GetDocumentError(document.FileName, document.DocumentIdentifier, SaveOutlookErrorType.DuplicateConflict, duplicates.Result);
                }

                OperationResult<DocumentEchoInfo> created = GetDocumentInfoForOutlookItem(location, document.CreatetionDate, document.FileName,
                    document.RepresentMessageItem ? document.EmailMetadata : null, operationId);
                if (created == null || !created.HasResult)
                {
                    return GetDocumentError(document.FileName, document.DocumentIdentifier, SaveOutlookErrorType.ServerError, null);
                }

                DocumentEchoInfo echoInfo = created.Result;
                if (!TryToSaveAs(document, echoInfo.Id, echoInfo.LocalFileName, document.DocumentFormat))
                {
                    return GetDocumentError(document.FileName, document.DocumentIdentifier, SaveOutlookErrorType.InternalOutlookError, null);
                }

                globalEvents.Push(new FirstStageCompletedMessage(document, operationId));

                Adapter.SaveDocument(new SaveDocumentParameters
                {
                    LocalFileName = echoInfo.LocalFileName,
                    AddToRecent = true,
                    OriginalDocumentName = document.FileName,
                    DeleteIfFailed = true,
                    RetryUploads = true
                });

                savedDocuments.Add(new DocumentSaveData(document, location, echoInfo.Id));
                return null;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                return GetDocumentError(document.FileName, document.DocumentIdentifier, SaveOutlookErrorType.FailedToSave, null);
            }
        }

        // The e-mails saved get the locations they were filed to and the filing indicator of their cabinets.
        private void SetFilingProperties(IList<LocationModel> locations, List<IOutlookDocumentForSaving> documents, List<DocumentSaveData> savedDocuments)
        {
            foreach (IOutlookDocumentForSaving document in documents.Where(d => d.RepresentMessageItem))
            {
                foreach (LocationModel location in locations.Where(l => savedDocuments.Any(s => s.SavedDocument == document && s.SavedLocation == l)))
                {
                    filingPropertiesSetter.SetFilingProperties(new FilingPropertiesData
                    {
                        ItemEntryId = document.DocumentIdentifier,
                        CabinetIds = locations.Select(l => l.CurrentCabinetId).Where(id => id != null).Distinct().ToList(),
                        OutlookDocument = document,
                        Location = location,
                        LocationsMapping = new Dictionary<LocationModel, RecentLocationStorageInfo>()
                    });
                }
            }
        }

        private Dictionary<IDocument, IList<IDocument>> GetItemsAsOutlookDocuments(IEnumerable<object> items)
        {
            var result = new Dictionary<IDocument, IList<IDocument>>();
            foreach (object item in items.Where(i => i != null))
            {
                OutlookDocument document = CreateOutlookDocument(item);
                IList<IDocument> attachments = item.GetNotEmbeddedAttachments(ExceptionLogger, marshalWrapper)
                    .Select(attachment => (IDocument)new OutlookAttachmentDocument(emailHelper, marshalWrapper, outlookDataHelper,
                        emailAddressValidationHelper, attachment))
                    .ToList();
                result.Add(document, attachments);
            }

            return result;
        }

        private OutlookDocument CreateOutlookDocument(object item)
        {
            return new OutlookDocument(item, marshalWrapper, outlookDataHelper, emailHelper, ExceptionLogger,
                emailAddressValidationHelper, container.Resolve<IOutlookUtilitiesFactory>()?.OutlookUtilitiesInstance);
        }

        #region Attachments (attaching documents of ZentaNor to an e-mail written, renaming, converting to PDF and zipping its attachments)

        /// <summary>
        /// Attaches documents of ZentaNor to the e-mail of the container, or puts links to them in it, as chosen in the insert
        /// attachment dialog (the compose ribbon's attach button).
        /// </summary>
        public void ShowInsertAttachmentDialog(IAttachmentsContainer attachmentsContainer)
        {
            var viewModel = container.Resolve<InsertAttachmentViewModel>();
            viewModel.Model = new InsertAttachmentModel();
            if (DialogFactory.ShowDialog<InsertAttachmentWindow>(viewModel) == true)
            {
                InsertAttachments(viewModel.Model, attachmentsContainer);
            }
        }

        /// <summary>
        /// Attaches a document version of the compose ribbon's recent documents menu to the e-mail of the container, as a version chosen
        /// in the insert attachment dialog is, once the DLP rules allow attaching it.
        /// </summary>
        public void AttachRecentDocument(DocumentVersionShortInfo document, IAttachmentsContainer attachmentsContainer)
        {
            var checkResult = container.Resolve<IDlpRuleChecker>().CheckRule(
                new EnvelopeIdDescription { StringRepresentation = document.DocumentId, VersionNumber = document.VersionNumber }, DlpRules.AttachDocument);
            if (!checkResult.IsSuccessful || !checkResult.Result.HasPassed)
            {
                DlpHelper.ShowViolationMessage(checkResult.Result, DialogFactory);
                return;
            }

            InsertFile(new InsertAttachmentModel
            {
                SelectedVersions = new List<StorageItemVersionInfo>
                {
                    new StorageItemVersionInfo(new StorageItemInfo { Id = document.DocumentId, Identifier = document.DocumentIdentifier,
                        Name = document.DocumentName, Extension = document.Extension, Version = document.VersionNumber, VersionLabel = document.VersionLabel })
                }
            }, attachmentsContainer);
        }

        /// <summary>Renames, reorders or converts to PDF the attachments of the e-mail of the container, in the edit attachments dialog.</summary>
        public void ShowEditAttachmentsDialog(IAttachmentsContainer attachmentsContainer)
        {
            var viewModel = container.Resolve<EditAttachmentsViewModel>();
            viewModel.Initialize(GetAttachmentModels(GetAttachments(attachmentsContainer)),
                attachments => RenameAndConvertAttachments(attachments, attachmentsContainer));
            DialogFactory.ShowDialog<EditAttachmentsWindow>(viewModel);
        }

        /// <summary>Puts the attachments chosen in the zip attachments dialog into one archive, attached to the e-mail in their place.</summary>
        public void ShowZipAttachmentsDialog(IAttachmentsContainer attachmentsContainer)
        {
            var viewModel = container.Resolve<ZipAttachmentsViewModel>();
            viewModel.Initialize(GetAttachmentModels(GetAttachments(attachmentsContainer)));
            viewModel.CopyAttachmentsToFolder = ReactiveCommand.CreateAsyncTask(parameter => CreateAttachmentArchive(parameter, attachmentsContainer));
            DialogFactory.ShowDialog<ZipAttachmentsWindow>(viewModel);
        }

        // What the insert attachment dialog chose: the documents attached (and links to the containers, which cannot be), links to them,
        // secured links, or the web application.
        private void InsertAttachments(InsertAttachmentModel model, IAttachmentsContainer attachmentsContainer)
        {
            switch (model.Result)
            {
                case InsertAttachmentDialogResult.AppendAttachment:
                case InsertAttachmentDialogResult.InsertAttachment:
                    InsertFile(model, attachmentsContainer);
                    if (model.SelectedContainers?.Any() == true)
                    {
                        InsertLink(new InsertAttachmentModel { SelectedContainers = model.SelectedContainers }, attachmentsContainer);
                    }

                    break;
                case InsertAttachmentDialogResult.AppendDocumentInfo:
                case InsertAttachmentDialogResult.InsertDocumentInfo:
                    InsertLink(model, attachmentsContainer);
                    break;
                case InsertAttachmentDialogResult.InsertAsSecuredLink:
                    InsertSecuredLink(model, attachmentsContainer);
                    break;
                case InsertAttachmentDialogResult.OpenWebApp:
                    WebNavigationHelper.GotoNdLocation(Adapter, ProcessesHelper, ExceptionLogger, Presentation.Properties.Resources.HomeUrl);
                    break;
            }
        }

        // The zip attachments dialog's command: the attachments it chose zipped under the name it was given, away from Outlook's thread.
        private Task<bool> CreateAttachmentArchive(object parameter, IAttachmentsContainer attachmentsContainer)
        {
            var parameters = (Tuple<List<AttachmentModel>, string>)parameter;
            return TaskFactoryHelper.StartNew(() => CreateAttachmentArchive(parameters.Item1, parameters.Item2, attachmentsContainer));
        }

        // The attachments of the e-mail of the container, in their order.
        private static IEnumerable<Attachment> GetAttachments(IAttachmentsContainer attachmentsContainer)
        {
            IEnumerable attachments = ((dynamic)attachmentsContainer.OutlookItem).Attachments;
            return attachments.Cast<Attachment>().ToList();
        }

        // An attachment to take off the e-mail: it is renamed, converted, moved, or after one that is (attachments go back at the end).
        private List<AttachmentViewModel> GetAttachmentThatShouldBeDetached(List<AttachmentViewModel> attachments)
        {
            int first = attachments.FindIndex(attachment => IsAttachmentNameChanged(attachment) || attachment.ShouldBeConvertedToPdf
                                                             || IsAttachmentIndexChanged(attachment, attachments));
            return first < 0 ? new List<AttachmentViewModel>() : attachments.Skip(first).ToList();
        }

        private bool IsAttachmentIndexChanged(AttachmentViewModel attachment, List<AttachmentViewModel> attachments)
        {
            return attachment.Model.OriginalMailAttachmentObject is Attachment original && original.Index != attachments.IndexOf(attachment) + 1;
        }

        private void DetachDocuments(List<AttachmentEditInfo> attachments, IAttachmentsContainer attachmentsContainer)
        {
            foreach (AttachmentEditInfo attachment in attachments.OrderByDescending(a => a.OriginalItemIndex))
            {
                attachmentsContainer.DetachDocument(attachment.OriginalItemIndex);
                attachment.IsDetached = true;
            }
        }

        private void AttachDocuments(List<AttachmentEditInfo> attachments, IAttachmentsContainer attachmentsContainer, bool attachConvertedToPdf)
        {
            foreach (AttachmentEditInfo attachment in attachments)
            {
                bool asPdf = attachConvertedToPdf && attachment.ShouldBeConvertedToPdf && !string.IsNullOrEmpty(attachment.PDFLocalFileName);
                string localFileName = asPdf ? attachment.PDFLocalFileName : attachment.LocalFileName;
                string displayName = asPdf ? Path.ChangeExtension(attachment.DisplayName, ".pdf") : attachment.DisplayName;

                if (attachmentsContainer.TryAttachDocument(displayName, localFileName))
                {
                    attachment.IsDetached = false;
                    if (asPdf)
                    {
                        attachedElementsStartingFromPdf.Add(attachment.DesiredAttachmentIndex);
                    }

                    if (attachment.OriginalAttachmentMetaData != null)
                    {
                        emailAttachmentsRegistrationHelper.RegisterNdDocumentData(attachmentsContainer.OutlookItem, displayName,
                            attachment.OriginalAttachmentMetaData);
                    }
                }
            }
        }

        #endregion
    }
}
