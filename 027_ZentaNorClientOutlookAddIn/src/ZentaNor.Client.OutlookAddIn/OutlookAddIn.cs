/*
 * Files Outlook messages and attachments into the document store, and inserts stored documents
 * into an email as attachments, links or secured links. When filing, SearchDuplicates checks for
 * an existing copy and GetDocumentInfoForOutlookItem creates the server-side document through
 * Adapter. TryToSaveAs then writes the content and deletes the created shell if writing throws.
 * Failures become DocumentError values through GetDocumentError, and
 * GetCabinetsWithFailedFilingToRemoveFromFilingIndicator uses them to pick cabinet ids. When
 * inserting, InsertFile turns selections into download requests, and EnqueueDownloadRequest merges
 * a request into an equal queued one by adding its owners. AttachDocument then takes a finished
 * download and attaches it to every owner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Forms;
using ADXEventHelpers;
using ADXOutlookManager;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.OutlookAddIn.InspectorWrappers;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Client.OutlookAddIn.Messages;
using ZentaNor.Client.Presentation;
using ZentaNor.Client.Presentation.ViewModels.SecuredLinks;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using EmailMetadata = ZentaNor.Client.Common.Contracts.Models.EmailMetadata;
using IDocument = ZentaNor.Client.Common.Contracts.Interfaces.IDocument;
using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;

namespace ZentaNor.Client.OutlookAddIn
{
    public partial class OutlookAddIn : OfficeAddInBase
    {
        /// <summary>
        /// Keeps the locations whose directory id appears in none of this message's errors, then
        /// returns the filing cabinet ids not covered by those locations. For example, with
        /// cabinets [A, B], location L1 in A with an error and L2 in B without one, the kept
        /// locations are [L2] and the result is [A].
        /// </summary>
        private List<string> GetCabinetsWithFailedFilingToRemoveFromFilingIndicator(string messageEntryId, IList<string> filingCabinetIds, IList<LocationModel> filingLocations, List<Tuple<string, DocumentError>> errors)
        {
            // Item1 of each error is compared with a location's SelectedDirectoryModel.Id.
            // Duplicate conflicts are left out, so a duplicate alone does not count against a
            // location.
            var messageRelatedErrors = errors.Where(i =>
                string.Equals(messageEntryId, i.Item2.OutlookMessageId) &&
                i.Item2.ErrorType != SaveOutlookErrorType.DuplicateConflict);

            var failedLocations = filingLocations
                .Where(location => messageRelatedErrors.All(i =>
                    !string.Equals(i.Item1, location.SelectedDirectoryModel.Id)));

            return filingCabinetIds.Except(failedLocations.Select(i => i.CurrentCabinetId)).ToList();
        }

        /// <summary>
        /// Maps each error type to its resource message. Only DuplicateConflict uses
        /// duplicationSearchResult, which may be null for the other types.
        /// </summary>
        private DocumentError GetDocumentError(
            string documentName, 
            string outlookMessageId, 
            SaveOutlookErrorType errorType,
            DuplicationSearchResult duplicationSearchResult)
        {
            var result = new DocumentError(documentName, outlookMessageId, errorType);
            switch (errorType)
            {
                case SaveOutlookErrorType.NoExtension:
                    result.ErrorMessage = Properties.Resources.OutlookAddIn_NoExtensionMessage;
                    break;
                case SaveOutlookErrorType.Canceled:
                    result.ErrorMessage = Properties.Resources.OutlookAddIn_SaveCanceledMessage;
                    break;
                case SaveOutlookErrorType.InternalOutlookError:
                    result.ErrorMessage = Properties.Resources.OutlookAddIn_InternalOutlookErrorMessage;
                    break;
                case SaveOutlookErrorType.ServerError:
                    result.ErrorMessage = Properties.Resources.OutlookAddIn_ServerErrorMessage;
                    break;
                case SaveOutlookErrorType.Unauthenticated:
                    result.ErrorMessage = Properties.Resources.OutlookAddIn_UnauthenticatedMessage;
                    break;
                case SaveOutlookErrorType.NoInternet:
                    result.ErrorMessage = Properties.Resources.OutlookAddIn_NoInternetMessage;
                    break;
                case SaveOutlookErrorType.FailedToSave:
                    result.ErrorMessage = Properties.Resources.OutlookAddIn_FailedToSaveMessage;
                    break;
                case SaveOutlookErrorType.NoRelevantDataInDatabase:
                    result.ErrorMessage = Properties.Resources.OutlookAddIn_NoRelevantData;
                    break;
                case SaveOutlookErrorType.NoConnectionToExchangeServer:
                    result.ErrorMessage = Properties.Resources.OutlookAddIn_NoConnectionToExhangeServerError;
                    break;
                case SaveOutlookErrorType.DuplicateConflict:
                    // If duplicationSearchResult is null, the null-conditional chains pass null
                    // for both the user name and the date, and string.Format renders each as empty
                    // text. The date uses the current culture's short date pattern.
                    result.ErrorMessage = string.Format(
                        Properties.Resources.OutlookAddIn_DuplicateErrorMessageFormat,
                        duplicationSearchResult?.UserName,
                        duplicationSearchResult?.FileDate.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern));
                    // The link text is split into before, link and after parts so the UI can
                    // render only the middle part as the duplicate's hyperlink.
                    result.Link = new ErrorLink
                    {
                        LinkText = Properties.Resources.OutlookAddIn_DuplicateLinkText,
                        LinkUri = duplicationSearchResult?.DuplicateLink,
                        TextAfterLink = Properties.Resources.OutlookAddIn_AfterDuplicateLinkText,
                        TextBeforeLink = Properties.Resources.OutlookAddIn_BeforeDuplicateLinkText
                    };
                    break;
                default:
                    // Any error type without a case throws, so a new SaveOutlookErrorType value
                    // needs its own case here.
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        /// <summary>
        /// Returns true only if SaveAs completes. On any exception it tries to delete the email
        /// shell for documentId and returns false; the save exception itself is not rethrown.
        /// </summary>
        private bool TryToSaveAs(IDocument document, string documentId, string fileName,
            DocumentTypeFilterItem fileFormat)
        {
            try
            {
                document.SaveAs(fileName, fileFormat, null);
                return true;
            }
            catch (Exception ex)
            {
                try
                {
                    // The delete runs inside its own try, so a throwing cleanup call is logged
                    // instead of replacing the save failure.
                    var deleteResult = Adapter.DeleteEmailShell(documentId);
                    if (!deleteResult.IsSuccessful)
                    {
                        // The log entry keeps the save exception as its inner exception. It uses
                        // StatusMessage when that is set, and otherwise the Status value as text.
                        ExceptionLogger.Log(
                            new Exception(
                                string.Format(Properties.Resources.EmailWarning, document.FileName,
                                    deleteResult.StatusMessage ?? deleteResult.Status.ToString()), ex));
                    }
                }
                catch (Exception externalCallException)
                {
                    ExceptionLogger.Log(externalCallException);
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a partial DocumentInfo from the target location's attributes, permissions and ACL
        /// freeze flag, plus the name split from fileName (for example "Report.msg" gives Name
        /// "Report"). It then asks Adapter to create the document.
        /// </summary>
        private OperationResult<DocumentEchoInfo> GetDocumentInfoForOutlookItem(
            LocationModel location,
            DateTime? modified,
            string fileName,
            EmailMetadata emailMetadata,
            string operationId = null)
        {
            var incompleteDocumentInfo = new DocumentInfo
            {
                Id = string.Empty,
                Identifier = string.Empty,
                ItemType = StorageItemType.File,
                ProfileAttributes = location.ProfileAttributes,
                Permissions = location.Permissions,
                IsAclFrozen = location.FreezeAcl,
                Name = Path.GetFileNameWithoutExtension(fileName),
                Extension = FileNameNormalization.GetFileExtensionWithoutDot(fileName)
            };
            // Without email metadata the item is created as an attachment document and modified is
            // ignored. With metadata, the message route also passes the metadata and the modified
            // date.
            return emailMetadata == null ? Adapter.CreateDocumentForOutlookAttachment(
                    location.IsCabinetDestination,
                    location.FilingContainerId,
                    incompleteDocumentInfo,
                    location.AllowClosedAttributes,
                    operationId) :
                Adapter.CreateMessage(
                    location.IsCabinetDestination,
                    location.FilingContainerId,
                    incompleteDocumentInfo,
                    emailMetadata,
                    modified,
                    location.AllowClosedAttributes,
                    operationId);
        }

        /// <summary>
        /// Runs a server duplicate search only for OutlookDocument instances that have
        /// CheckDuplication set. Every other document gets an empty DuplicationSearchResult, so
        /// filing goes ahead without a search.
        /// </summary>
        private OperationResult<DuplicationSearchResult> SearchDuplicates(LocationModel location, IOutlookDocumentForSaving document, string operationId)
        {
            if (!(document is OutlookDocument outlookDocument) || !outlookDocument.CheckDuplication)
            {
                return new DuplicationSearchResult().ToOperationResult();
            }

            // The sender, recipient and message id come through null-conditionals, so a message
            // without recipient or extended info searches with nulls in those fields. Extension is
            // taken with its dot, as Path.GetExtension returns it.
            var searchData = new EmailDuplicateSearchData
            {
                From = outlookDocument.OutlookMessageRecipientsInfo?.FromEmailOnly,
                ToRecipients = outlookDocument.OutlookMessageRecipientsInfo?.ToEmailOnly,
                Subject = outlookDocument.Subject,
                EmailId = outlookDocument.ExtendedOutlookMessageInfo?.MessageID,
                ProfileAttributes = GetProfileAttributesForSearchEmails(location.LocationProfileAttributes,
                    location.ProfileAttributes),
                Modified = outlookDocument.SentOnOrCreationDate,
                Extension = Path.GetExtension(outlookDocument.FileName)
            };

            // The cabinet argument is the filing container itself for a cabinet destination, and
            // otherwise the location's parent cabinet.
            return Adapter.SearchDuplicates(
                location.IsCabinetDestination
                    ? location.FilingContainerId
                    : location.ParentCabinetId,
                location.SelectedDirectoryModel.ItemType,
                location.FilingContainerId,
                location.ParentWorkspaceId,
                searchData,
                location.ProfileAttributes,
                location.Permissions,
                operationId);
        }

        /// <summary>
        /// Returns the attributes from profileAttributes that the location lacks or holds with a
        /// different value. For example, location {1:"A", 2:"B"} and profile {1:"A", 2:"C", 3:"D"}
        /// give [2:"C", 3:"D"]. Order follows profileAttributes.
        /// </summary>
        private List<ProfileAttribute> GetProfileAttributesForSearchEmails(List<ProfileAttribute> locationProfileAttributes, List<ProfileAttribute> profileAttributes)
        {
            var result = new List<ProfileAttribute>();
            profileAttributes.ForEach(i =>
            {
                var locationAttribute = locationProfileAttributes.FirstOrDefault(j => j.Id == i.Id);

                if (locationAttribute == null || locationAttribute.Value != i.Value)
                {
                    result.Add(i);
                }
            });
            return result;
        }

        /// <summary>
        /// Handles a finished download: the same file is attached to every owner that asked for it,
        /// and result is disposed once after the loop. The recent-documents reload and the ribbon
        /// invalidation run even when nothing was downloaded.
        /// </summary>
        private void AttachDocument(DownloadDocumentToAttachResult result)
        {
            if (result.IsDownloaded)
            {
                foreach (var owner in result.Owners)
                {
                    var attachmentName = result.FileName;
                    var localFileName = result.LocalFileName;
                    // Renaming needs both a cabinet id and a version label. Without them, the
                    // attachment keeps the downloaded file name and local path.
                    if (result.CabinetId != null && !string.IsNullOrEmpty(result.VersionLabel))
                    {
                        // Cabinet settings are fetched again for each owner. If no settings come
                        // back, the name stays unchanged, but a unique copy is still created
                        // below.
                        var settingsResult = Adapter.GetCabinetSettings(result.CabinetId);
                        if (settingsResult.HasResult)
                        {
                            var attachmentNamePattern = settingsResult.Result.EmailSettings.NullCheck(x => x.AttachmentNamePattern);
                            attachmentName = emailAttachmentHelper.GetAttachmentName(attachmentNamePattern,
                                attachmentName, result.Identifier, result.VersionLabel, result.VersionName);
                        }
                        // A separate local file carries the patterned name. The cleanup calls
                        // below still use result.LocalFileName, the downloaded file.
                        localFileName = Adapter.CreateUniqueAttachmentByNameAndSource(
                            new CreateUniqueAttachmentRequest { DesiredFileName = attachmentName, SourceFileName = result.LocalFileName });
                    }

                    owner.TryAttachDocument(attachmentName, localFileName);
                    // Registering the metadata against the Outlook item ties the attachment back
                    // to its source document and location.
                    emailAttachmentsRegistrationHelper.RegisterNdDocumentData(owner.OutlookItem, attachmentName, result.EmailNdAttachmentMetaData);

                    // A document the user did not already have open goes through closure
                    // processing. An already open one only has its process lock updated, so it is
                    // left open.
                    if (!result.IsAlreadyOpened)
                    {
                        Adapter.ProcessDocumentClosure(result.LocalFileName, false, true, true, false, false, null,
                            false, false);
                    }
                    else
                    {
                        Adapter.UpdateIndependentProcessLocker(result.LocalFileName, true);
                    }

                    // One emailed-copy action is recorded per owner, so a download shared by two
                    // emails is recorded twice.
                    ndFileExplorerAdapter.RegisterDocumentEmailCopyAction(result.Identifier, result.Version,
                        "Emailed Document (renviDex)");
                }
                result.Dispose();
            }
            globalEvents.Push(new ReloadRecentDocumentsMessage());
            outlookRibbonControlsInvalidationHelper.InvalidateAttachmentOperationButtons();
        }

        /// <summary>
        /// Either selection list may be null. Each selected version or attachment becomes one
        /// download request owned by attachmentsContainer, with metadata naming the documents'
        /// location.
        /// </summary>
        private void InsertFile(InsertAttachmentModel model, IAttachmentsContainer attachmentsContainer)
        {
            if (model.SelectedVersions != null)
            {
                foreach (var description in model.SelectedVersions.Select(versionInfo => new DownloadDocumentToAttachRequest(versionInfo)
                {
                    Owners = { attachmentsContainer },
                    EmailNdAttachmentMetaData = GetEmailNdAttachmentMetaDataForDocument(versionInfo, model.DocumentsLocation)
                }))
                {
                    EnqueueDownloadRequest(description);
                }
            }

            if (model.SelectedAttachments != null)
            {
                // Attachments have no version info, so the request gets null for its first
                // argument, and the metadata is built from a version info wrapped around the
                // attachment's storage item.
                foreach (var description in model.SelectedAttachments.Select(attachInfo =>
                    new DownloadDocumentToAttachRequest(null, attachInfo)
                    {
                        Owners = { attachmentsContainer },
                        EmailNdAttachmentMetaData = GetEmailNdAttachmentMetaDataForDocument(new StorageItemVersionInfo(attachInfo.StorageItem), model.DocumentsLocation)
                }))
                {
                    EnqueueDownloadRequest(description);
                }
            }

            outlookRibbonControlsInvalidationHelper.InvalidateAttachmentOperationButtons();
        }

        private EmailNdAttachmentMetaData GetEmailNdAttachmentMetaDataForDocument(StorageItemVersionInfo documentInfo,
            StorageItemInfo documentsLocation)
        {
            return new EmailNdAttachmentMetaData(documentInfo.StorageItem.Id)
            {
                LocationId = documentsLocation?.Id,
                LocationName = documentsLocation?.Name,
                LocationContainerType = documentsLocation?.ItemType
            };
        }

        /// <summary>
        /// If the worker already holds a matching request, only the new owners are added to it. One
        /// download then serves several containers, and AttachDocument attaches it to each of them.
        /// Otherwise the request is queued as is.
        /// </summary>
        private void EnqueueDownloadRequest(DownloadDocumentToAttachRequest request)
        {
            var foundRequest = downloadAttachWorker.SingleOrDefault(request);
            if (foundRequest != null)
            {
                foundRequest.Owners.AddRange(request.Owners);
            }
            else
            {
                downloadAttachWorker.Enqueue(request);
            }
        }

        /// <summary>
        /// Collects links for selected versions and attachments (containers are not included here)
        /// and shows the secured link dialog. The link is inserted only when the dialog returns
        /// true; false or null does nothing.
        /// </summary>
        private void InsertSecuredLink(InsertAttachmentModel model, IAttachmentsContainer attachmentsContainer)
        {
            object outlookMailEditor = null;
            var secureLinkModel = container.Resolve<SecuredLinkWindowViewModel>();
            try
            {
                var documentLinks = new List<DocumentLinkInfo>();

                model.SelectedVersions.NullCheck(i => i.ForEach(j => documentLinks.Add(CreateDocumentLink(j))));
                model.SelectedAttachments.NullCheck(i =>
                    i.ForEach(j => documentLinks.Add(CreateDocumentLink(j))));

                outlookMailEditor =
                    attachmentsContainer.MailEditor;

                secureLinkModel.Initialize(documentLinks);
                // CreateEmail is turned off because the link goes into the email that is already
                // open, not a new one.
                secureLinkModel.SecuredLinkOptionsViewModel.CreateEmail = false;
                var dialogResult = DialogFactory.ShowDialog<SecuredLinkWindow>(secureLinkModel);

                if (dialogResult.HasValue && dialogResult.Value)
                {
                    var emailLink = emailLinksPlacer.BuildEmailLink(
                        attachmentsContainer.OutlookItem as Microsoft.Office.Interop.Outlook.MailItem,
                        outlookMailEditor,
                        Adapter.GetHostName(),
                        secureLinkModel.SecuredLinkOptionsViewModel.SecuredLinks.ToList(),
                        ndFileExplorerAdapter,
                        allowDownloadForSecuredLinks: secureLinkModel.SecuredLinkOptionsViewModel.IsDownloadAllowedChecked,
                        expirationDate: secureLinkModel.SecuredLinkOptionsViewModel.ExpirationDatePickerViewModel.Date);
                    emailLinksPlacer.InsertLinkToEmail(
                        attachmentsContainer.OutlookItem as Microsoft.Office.Interop.Outlook.MailItem,
                        outlookMailEditor,
                        emailLink);
                }
            }
            finally
            {
                // The mail editor COM reference is released whether the dialog was confirmed,
                // cancelled or threw.
                marshalWrapper.ReleaseComObject(outlookMailEditor);
            }
        }

        /// <summary>
        /// Inserts plain links without a dialog, in this order: containers, then versions, then
        /// attachments. Null selections are skipped.
        /// </summary>
        private void InsertLink(InsertAttachmentModel model, IAttachmentsContainer attachmentsContainer)
        {
            object outlookMailEditor = null;
            try
            {
                var documentLinks = new List<DocumentLinkInfo>();

                model.SelectedContainers.NullCheck(i => i.ForEach(j => documentLinks.Add(CreateDocumentLink(j))));
                model.SelectedVersions.NullCheck(i => i.ForEach(j => documentLinks.Add(CreateDocumentLink(j))));
                model.SelectedAttachments.NullCheck(i =>
                    i.ForEach(j => documentLinks.Add(CreateDocumentLink(j))));

                outlookMailEditor =
                    attachmentsContainer.MailEditor;

                var emailLink = emailLinksPlacer.BuildEmailLink(attachmentsContainer.OutlookItem as Microsoft.Office.Interop.Outlook.MailItem, outlookMailEditor,
                    Adapter.GetHostName(), documentLinks, ndFileExplorerAdapter);
                emailLinksPlacer.InsertLinkToEmail(
                    attachmentsContainer.OutlookItem as Microsoft.Office.Interop.Outlook.MailItem,
                    outlookMailEditor,
                    emailLink);
            }
            finally
            {
                marshalWrapper.ReleaseComObject(outlookMailEditor);
            }
        }

        /// <summary>
        /// Uses the first extension as the default filter, which is null if the list is empty. It
        /// strips the extension from the shown file name and starts as an official, non-new version
        /// with no description.
        /// </summary>
        private SaveModel CreateSaveModel(IDocument document, List<DocumentTypeFilterItem> extensions)
        {
            var result = NdDialogConfigurationHelper.CreateSaveModel(document.FileName, extensions, extensions.FirstOrDefault());
            result.FileName = Path.GetFileNameWithoutExtension(document.FileName);
            result.IsNewVersion = false;
            result.IsOfficialVersion = true;
            result.VersionDescription = string.Empty;
            result.IsReadOnly = document.IsReadOnly;
            result.IsNew = document.IsNew;
            return result;
        }

        /// <summary>
        /// Builds a filter for the file's own extension. Its title is
        /// DOCUMENT_TYPE_FILTER_TITLE_FORMAT filled with the shell's type description and the
        /// extension.
        /// </summary>
        private DocumentTypeFilterItem CreateDocumentTypeFilter(string fileName)
        {
            var result = new DocumentTypeFilterItem();
            result.Extension = FileNameNormalization.GetFileExtensionWithoutDot(fileName);
            result.IsExport = false;
            result.Title = string.Format(DOCUMENT_TYPE_FILTER_TITLE_FORMAT,
                ZentaNor.Client.Presentation.Tools.FileSystemInfoProvider.GetTypeDescription(fileName, false),
                result.Extension);
            return result;
        }
    }
}
