/*
 * Turns the list's current selection into a SelectedDocumentsDataModel and hands it to the
 * ProcessDocuments command, through three flows: opening the selection, saving a copy as a new
 * document, and bulk printing. The open flow collects the selected files and, when allowed,
 * containers, logs timing metrics, asks for version-actuality or checked-out confirmation, and may
 * stop on extensions that cannot be converted to PDF. It then builds version, attachment and
 * container lists. The print and new-document flows first check DLP rules against the parent
 * repository and show a violation message when blocked. A declined dialog or a failed check
 * returns before ProcessDocuments runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using ZentaNor.Client.COM;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// A ViewModel of the <see cref="NdItemsList" /> control
    /// </summary>
    public partial class NdItemsListViewModel : ViewModelReactiveObject
    {
        private void OpenAsNewDocumentHandler()
        {
            if (SelectedItem?.Model == null)
            {
                return;
            }

            // The selected item's envelope id and version are checked against the export rule; the
            // repository id is null when the populated directory has no parent repository.
            var checkResult = dlpRuleChecker
                .CheckRule(new EnvelopeIdDescription { StringRepresentation = SelectedItem.Model.Id, VersionNumber = SelectedItem.Model.Version }, DlpRules.ExportOutsideTheRepository,
                    PopulatedDirectory.GetParentRepository()?.Id);

            // Comparing with true treats a null check result or a null HasPassed the same as a
            // failure, so a missing answer blocks the export.
            if (checkResult?.Result?.HasPassed != true)
            {
                DlpHelper.ShowViolationMessage(checkResult?.Result, dialogFactory);
                return;
            }

            var viewModel = injectionContainer.Resolve<SaveContainerSelectionDialogViewModel>();
            // The dialog starts at a location path built from the populated directory's parent
            // line, or from an empty list when there is no populated directory.
            viewModel.Initialize(Resources.SelectLocationDialogTitle, Resources.SaveButtonCaption, SelectedItem.Model.Id, SelectedItem.Model.Name, null, RetrieveSavingLocationPath(populatedDirectory?.GetParentLine() ?? new List<ItemViewModel>(), true));
            viewModel.AutomationIdPrefix = "ContainerContent_";

            // Only an OK dialog result continues; the document the dialog created becomes the
            // single item, reported with an Ok result.
            if (dialogFactory.ShowDialog<ContainerSelectionDialog>(viewModel, false) == true)
            {
                PopulateDocumentSelectionResult(DialogResult.Ok, new[] { new StorageItemVersionInfo(viewModel.CreatedDocument) });
            }
        }

        /// <summary>
        /// Returns null when the user cancels or every document fails DLP; otherwise it returns the
        /// list of non-container documents whose id and version passed the print rule.
        /// </summary>
        private IEnumerable<DirectoryContentItemViewModel> SelectDocumentForPrinting()
        {
            // This is a deferred query, so each later Any or Count re-runs it over SelectedItems.
            var documents = SelectedItems?.Where(item => item?.Model != null && !item.IsContainer);

            using (var printWithPDF24ConfirmationViewModel = new ConfirmationWindowViewModel
            {
                AutomationIdBasePart = "PrintEmailsConfirmation",
                Text = Resources.PrintEmailsConfirmation
            })
            {
                // Null is returned for an empty selection, or for a multi-selection that holds a
                // non-message file when the user declines. One document, or several that are all
                // messages, skips the dialog. Example: two emails and one PDF ask for
                // confirmation, and if the user accepts, the PDF is dropped below.
                if (documents?.Any() != true
                    || (documents.Count() > 1
                    && documents.Any(i => !FileExtensionHelper.IsMessageExtension(i?.Model?.Extension))
                    && dialogFactory.ShowDialog<ConfirmationWindow>(printWithPDF24ConfirmationViewModel)
                    != true))
                {
                    return null;
                }
            }

            // With more than one document only message files are printed, but a single non-message
            // document is kept.
            if (documents.Count() > 1)
            {
                documents = documents.Where(i => FileExtensionHelper.IsMessageExtension(i?.Model?.Extension));
            }

            var repositoryId = PopulatedDirectory.GetParentRepository()?.Id;
            // ToResult splits the per-document rule answers into passed and failed documents.
            var dlpResult = dlpRuleChecker.CheckRule(
                documents.Select(item => new EnvelopeIdDescription { StringRepresentation = item.Model.Id, VersionNumber = item.Model.Version }),
                DlpRules.PrintDocument, repositoryId).ToResult();

            // When nothing passed, only the first failure is shown to the user.
            if (!dlpResult.PassedDocuments.Any())
            {
                DlpHelper.ShowViolationMessage(dlpResult.FailedDocuments.FirstOrDefault(), dialogFactory);
                return null;
            }

            // On a partial pass the user must agree to print only the allowed documents; declining
            // cancels the whole print.
            if (dlpResult.FailedDocuments.Any())
            {
                using (var confirmationViewModel = new ConfirmationWindowViewModel
                {
                    AutomationIdBasePart = "PrintOnlyAllowedDocumentsConfirmation",
                    Text = Resources.PrintOnlyAllowedDocumentsConfirmation
                })
                {
                    if (dialogFactory.ShowDialog<ConfirmationWindow>(confirmationViewModel) != true)
                    {
                        return null;
                    }
                }
            }

            // Matching on both id and version keeps a document out when only another version of it
            // passed; ToList fixes the result before it is returned.
            return documents
                .Where(item =>
                    dlpResult.PassedDocuments.Any(document =>
                        document.DocumentId.Equals(item.Model.Id) && item.Model.Version.Equals(document.VersionNumber))).ToList();
        }

        private void PrintHandler(IEnumerable<DirectoryContentItemViewModel> documentsForPrinting)
        {
            // Bulk printing is reported as a BulkPrint result carrying the current version of each
            // document.
            PopulateDocumentSelectionResult(
                DialogResult.BulkPrint,
                documentsForPrinting.Select(item => new StorageItemVersionInfo(item.Model)));
        }

        /// <summary>
        /// It represents common logic of both bulk opening and format choosing when opening one document
        /// </summary>
        private void OpenDocumentVersion(DialogResult dialogResult)
        {
            if (SelectedItem?.Model == null)
            {
                return;
            }

            // Only files that have a model are forwarded; if none has one, ProcessDocuments is not
            // executed.
            List<FileItemViewModel> selectedFiles = GetSelectedFiles();
            if (selectedFiles.Any(viewModel => viewModel.Model != null))
            {
                PopulateDocumentSelectionResult(dialogResult,
                    selectedFiles.Where(viewModel => viewModel.Model != null).Select(viewModel => new StorageItemVersionInfo(viewModel.Model)));
            }
        }

        private void OpenDocumentHandler()
        {
            if (SelectedItem == null)
            {
                return;
            }

            // The whole flow runs inside the exception logger, so each return below leaves only
            // the lambda.
            exceptionLogger.Process(() =>
            {
                List<FileItemViewModel> selectedFiles = GetSelectedFiles();
                // Containers are gathered only when container selection is allowed and the item is
                // an ND container; otherwise the list stays null and no containers are reported.
                List<DirectoryContentItemViewModel> selectedContainers = AllowContainerSelection ?
                    SelectedItems.Where(i => i.IsContainer && StorageItemInfo.IsNdContainerItem(i.Model?.ItemType)).ToList()
                    : null;

                LogPerformanceMetrics(selectedFiles, "Download initiated", "ndOpenDialog");

                // A non-null value means the user ticked specific versions or attachments, which
                // changes how confirmation, conversion checks and the result are built.
                var checkedVersionsandAttachments = CheckedVersionsAndAttachmentsForSelectedItem;

                if (!ConfirmDocumentAttaching(checkedVersionsandAttachments, selectedFiles, out var areSpecificVersionSelected))
                {
                    return;
                }

                if (WarnAboutUnsupportedConversion(checkedVersionsandAttachments, selectedFiles))
                {
                    return;
                }

                ProcessSelectedItemsAndCloseTheDialog(checkedVersionsandAttachments, selectedFiles, selectedContainers, areSpecificVersionSelected);
            });
        }

        private bool ConfirmDocumentAttaching(EnvelopeVersionsAndAttachments checkedVersionsAndAttachments, List<FileItemViewModel> selectedFiles, out bool areSpecificVersionSelected)
        {
            var confirmed = true;
            // The out flag starts true whenever explicit versions or attachments were ticked.
            areSpecificVersionSelected = checkedVersionsAndAttachments != null;

            // The actuality check runs only for exactly one file with no explicit versions, and
            // only when the setting requires it.
            if (ShouldConfirmDocumentContentActuality && selectedFiles.Count == 1 && !areSpecificVersionSelected)
            {
                var firstSelectedFile = selectedFiles.FirstOrDefault();
                // The helper may hand back a different version than the listed one, and null means
                // the user cancelled.
                var confirmValidVersion = documentActualityOfContentConfirmationHelper.ConfirmDocumentAttachmentContent(firstSelectedFile.Model.Id,
                    firstSelectedFile.Name, firstSelectedFile.Model.Version, firstSelectedFile.Model.VersionLabel, firstSelectedFile.Model.Extension,
                    registrySettingsReader.ReadBooleanValue(WARN_IF_NOT_OFFICIAL_VERSION, true), ShouldConfirmCheckedOutDocuments, ShouldConfirmCheckedOutDocuments,
                    false, true);

                if(confirmValidVersion != null)
                {
                    // The chosen version is written into the file's model so the result built
                    // later refers to it; a non-official version counts as a specific version.
                    firstSelectedFile.Model.Version = confirmValidVersion.VersionInfo.Number;
                    firstSelectedFile.Model.Extension = confirmValidVersion.VersionInfo.Ext;
                    firstSelectedFile.Model.VersionLabel = confirmValidVersion.VersionInfo.Label;
                    areSpecificVersionSelected = !confirmValidVersion.VersionInfo.Official;
                }

                confirmed = confirmValidVersion != null;
            }
            else if(selectedFiles.Count >= 1)
            {
                confirmed = ConfirmCheckoutDocuments(selectedFiles);
            }

            return confirmed;
        }

        /// <summary>
        /// A true result means the warning was shown and opening must stop.
        /// </summary>
        private bool WarnAboutUnsupportedConversion(EnvelopeVersionsAndAttachments checkedVersionsAndAttachments, List<FileItemViewModel> selectedFiles)
        {
            if (ShowWarningForDocumentsWhichCanNotBeConvertedToPdf)
            {
                bool needToWarn;

                // With ticked versions the extensions of those versions are checked, not the
                // file's current extension.
                if (checkedVersionsAndAttachments != null)
                {
                    needToWarn = checkedVersionsAndAttachments.Versions
                        .Where(i => !PdfConversionHelper.IsSupportedExtension(i.Extension)).ToList().Any();
                }
                else
                {
                    needToWarn = selectedFiles
                        .Where(i => !PdfConversionHelper.IsSupportedExtension(i.Model.Extension)).ToList().Any();
                }

                if (needToWarn)
                {
                    DocumentToPdfConversionWarningHelper.ShowDocumentsToPdfConversionWarning(messageProvider);
                    return true;
                }
            }

            return false;
        }

        private void LogPerformanceMetrics(List<FileItemViewModel> selectedFiles, string action, string place)
        {
            // One benchmark event is sent per selected file, each stamped with the current UTC
            // ticks and a repository id that is null when no document info is found.
            if (environmentHelper.IsPerformanceMetricsEnabled)
            {
                foreach (FileItemViewModel viewModel in selectedFiles)
                {
                    splunkEventsPublisher.LogTimeBenchmarkForAction(
                        TargetProcessInfo.GetSnapshot(),

                        new TimeBenchmarkContent
                        {
                            Action = action,
                            DocumentId = viewModel.Model.Identifier,
                            DocumentVersion = viewModel.Model.Version,
                            EnvelopeId = viewModel.Model.Id,
                            IsEchoingClientEnabled = environmentHelper.IsEchoingClientAlreadyLaunched(),
                            Place = place,
                            UtcTicks = DateTime.UtcNow.Ticks,
                            RepositoryId = echoingServiceAdapter.GetNdDocumentInfo(viewModel.Model.Id)?.RepositoryId
                        });
                }
            }
        }

        private bool ConfirmCheckoutDocuments(IEnumerable<FileItemViewModel> selectedFiles)
        {
            // The method returns true when no checked-out dialog is needed or when the user
            // accepts it.
            return !ShouldShowCheckoutConfirmationDialog(selectedFiles) || DocumentCheckedOutConfirmationHelper.ShowDocumentCheckedOutConfirmationMessage(messageProvider, CheckedOutDocumentsConfirmationMessage);
        }

        private void ProcessSelectedItemsAndCloseTheDialog(EnvelopeVersionsAndAttachments checkedVersionsandAttachments, List<FileItemViewModel> selectedFiles,
            List<DirectoryContentItemViewModel> selectedContainers, bool areSpecificVersionSelected)
        {
            IEnumerable<StorageItemVersionInfo> versionInfoSelectedItems = null;
            IEnumerable<StorageItemAttacmentInfo> attachmentInfoSelectedItems = null;
            IEnumerable<StorageItemInfo> containersSelectedItems = null;

            // Ticked versions and attachments replace the plain file list, and containers are not
            // reported in this mode.
            if (checkedVersionsandAttachments != null)
            {
                if (checkedVersionsandAttachments.Versions.NullCheck(v => v.Any()))
                {
                    // Each ticked version is paired with the selected file that has the same
                    // envelope id; First throws when no such file exists.
                    versionInfoSelectedItems = checkedVersionsandAttachments.Versions.Select(va => new StorageItemVersionInfo(selectedFiles.First(item => item.Model.Id == va.FileItem.Model.Id).Model, va.VersionItem));
                }

                if (checkedVersionsandAttachments.Attachments.NullCheck(attachment => attachment.Any()))
                {
                    // An attachment with an empty file item id belongs to the currently selected
                    // item.
                    attachmentInfoSelectedItems = checkedVersionsandAttachments.Attachments.Select(attachment => new StorageItemAttacmentInfo(string.IsNullOrEmpty(attachment.FileItemId) ? SelectedItem.Model : selectedFiles.First(sf => sf.Model.Id == attachment.FileItemId).Model, attachment.AttachmentItem)).ToList();
                }
            }
            else
            {
                // Without ticked versions each file is reported at its model's current version,
                // together with any collected containers.
                versionInfoSelectedItems = selectedFiles.Select(viewModel => new StorageItemVersionInfo(viewModel.Model));
                containersSelectedItems = selectedContainers?.Select(viewModel => viewModel.Model);
            }

            PopulateDocumentSelectionResult(DialogResult.Ok, versionInfoSelectedItems, attachmentInfoSelectedItems, containersSelectedItems, areSpecificVersionSelected);
        }

        private void PopulateDocumentSelectionResult(DialogResult result, IEnumerable<StorageItemVersionInfo> models, IEnumerable<StorageItemAttacmentInfo> attachments = null, IEnumerable<StorageItemInfo> containers = null,  bool areSpecificVersionSelected = false)
        {
            // ToList fixes each sequence at this point; a null argument stays a null list in the
            // model.
            var selectedItems = new SelectedDocumentsDataModel
            {
                SelectedItems = models?.ToList(),
                SelectedAttachmentItems = attachments?.ToList(),
                SelectedContainers = containers?.ToList(),
                Result = result,
                AreSpecificVersionSelected = areSpecificVersionSelected
            };

            // When ProcessDocuments is null, nothing is executed and the selection is dropped.
            ProcessDocuments?.Execute(selectedItems);
        }
    }
}
