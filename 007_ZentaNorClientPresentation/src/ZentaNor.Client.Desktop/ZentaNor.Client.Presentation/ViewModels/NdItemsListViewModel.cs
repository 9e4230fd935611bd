/*
 * Handles lock, unlock, profile-edit and open-target actions for the selected entry of a directory
 * listing. UnlockDocument and ShowLockDocumentDialog both find the cabinet of the selected
 * document, check permissions or cabinet settings, and then run the action through
 * echoingServiceAdapter or a modal dialog. After a lock change, both re-read the server state
 * through UpdateLockInformation. That method serializes its refreshes on lockSemaphore and toggles
 * the lock and unlock menu entries through UpdateLockMenuItems. ShowEditProfileDialogDialog copies
 * an edited name and attributes back into the listed item, and GetDirectoryForOpening decides
 * which directory an open request targets.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Security;
using System.Threading;
using System.Windows;
using System.Reactive.Concurrency;
using GongSolutions.Wpf.DragDrop;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Exceptions;
using ZentaNor.Rest.Contracts.Helpers;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.IoC;
using ReactiveUI;
using Thread = System.Threading.Thread;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public partial class NdItemsListViewModel : ViewModelReactiveObject
    {
        /// <summary>
        /// Works only when a FileItemViewModel is selected, and only for a user who is admin of
        /// that document's cabinet. An NdException, thrown directly or as the first inner exception
        /// of an AggregateException, is shown as an error box. Any other AggregateException is
        /// rethrown.
        /// </summary>
        private void UnlockDocument()
        {
            try
            {
                var selectedDocument = SelectedItem as FileItemViewModel;
                if (selectedDocument == null)
                {
                    return;
                }

                // May call the service to look up the cabinet, so failures here land in the catch
                // blocks below.
                var cabinetId = GetSelectedDocumentCabinetId(PopulatedDirectory, selectedDocument);


                // If membership returns no result, the method ends without any message.
                var operationResult = ndFileExplorerAdapter.GetMembership();
                if (operationResult.HasResult)
                {
                    // The user must be cabinet admin in any repository for the cabinet whose Guid
                    // equals cabinetId. If the lookup gave a null cabinetId, nothing matches and
                    // the non-admin message is shown.
                    if (operationResult.Result.Repositories.Any(r => r.Cabinets.Any(c => c.Guid.Equals(cabinetId) && c.AdminType.IsUserCabinetAdmin())))
                    {
                        if (dialogFactory.ShowMessageBox(Resources.UnlockDocumentConfirmationText,
                                Resources.ConfirmationDialogCaption,
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            var unlockOperationResult = echoingServiceAdapter.Unlock(selectedDocument.Model.Id);
                            // A null result counts as a failure, and the error box then gets a
                            // null message.
                            if (unlockOperationResult?.IsSuccessful == true)
                            {
                                UpdateLockInformation((FileItemViewModel)SelectedItem);
                            }
                            else
                            {
                                dialogFactory.ShowMessageBox(unlockOperationResult?.StatusMessage,
                                    Resources.ErrorDialogCaption,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                                // For NotFound, the lock status is still re-read so the listed
                                // item matches the server after the error.
                                if (unlockOperationResult?.Status == OperationStatus.NotFound)
                                {
                                    UpdateLockInformation((FileItemViewModel)SelectedItem);
                                }
                            }
                        }
                    }
                    else
                    {
                        dialogFactory.ShowMessageBox(Resources.UnlockDocumentNonCabinetAdminMessage,
                            Resources.ConfirmationDialogCaption,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
                    }
                }
            }
            catch (NdException ex)
            {
                dialogFactory.ShowMessageBox(ex.Message,
                    Resources.ErrorDialogCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            catch (AggregateException ex)
            {
                // Only the first inner exception is inspected; the others are ignored when
                // deciding whether to show or rethrow.
                if (ex.InnerExceptions.FirstOrDefault() is NdException)
                {
                    dialogFactory.ShowMessageBox(ex.InnerExceptions.First().Message,
                        Resources.ErrorDialogCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
                else
                {
                    // A bare throw keeps the original stack trace for callers.
                    throw;
                }
            }
        }

        /// <summary>
        /// For a search container whose request carries explicit Ids, the container's parent
        /// cabinet is skipped and the service is asked for the cabinet. Otherwise the parent
        /// cabinet id is used, with the service lookup only when there is no parent cabinet.
        /// </summary>
        private string GetSelectedDocumentCabinetId(ItemViewModel documentContainer, FileItemViewModel document)
        {
            if (documentContainer is SearchItemViewModel searchItem && searchItem.SearchRequest?.Ids?.Any() == true)
            {
                return echoingServiceAdapter.GetDocumentCabinetId(document.Model.Id).Result;

            }

            return documentContainer.GetParentCabinet()?.Model.Id ?? echoingServiceAdapter.GetDocumentCabinetId(document.Model.Id).Result;
        }

        /// <summary>
        /// Checks run in a fixed order: cabinet lookup, cabinet settings, the cached checked-out
        /// flag, the cached locked flag. Each failed check shows an error and stops before the
        /// dialog opens.
        /// </summary>
        private void ShowLockDocumentDialog()
        {
            var selectedDocument = SelectedItem as FileItemViewModel;
            if (selectedDocument == null)
            {
                return;
            }

            var parentCabinet = PopulatedDirectory.GetParentCabinet();
            // ToOperationResult wraps a known id so that both branches share the HasResult check
            // below.
            var cabinetIdOperationResult = parentCabinet != null ? parentCabinet.Model.Id.ToOperationResult() : echoingServiceAdapter.GetDocumentCabinetId(selectedDocument.Model.Id);
            OperationResult<NdCabinetSettings> cabinetSettingsOperationResult = null;
            OperationResult<CabinetInfo> cabinetInfoOpetationResult = null;
            if (cabinetIdOperationResult.HasResult)
            {
                var errorMessage = string.Empty;
                // Both calls are in one try block, so if the settings call throws, the info call
                // is not made and errorMessage carries that exception's text.
                try
                {
                    cabinetSettingsOperationResult = echoingServiceAdapter.GetCabinetSettings(cabinetIdOperationResult.Result);
                    cabinetInfoOpetationResult = echoingServiceAdapter.GetCabinetInfo(cabinetIdOperationResult.Result);
                }
                catch (NdException ex)
                {
                    errorMessage = ex.Message;
                }
                catch (AggregateException ex)
                {
                    if (ex.InnerExceptions.FirstOrDefault() is NdException nde)
                    {
                        errorMessage = nde.Message;
                    }
                    else
                    {
                        throw;
                    }
                }

                // Both results must be successful; a null result, from a caught exception, goes to
                // the error branch.
                if (cabinetSettingsOperationResult?.IsSuccessful == true && cabinetInfoOpetationResult?.IsSuccessful == true)
                {
                    if (!cabinetSettingsOperationResult.Result.EnableDocumentLock)
                    {
                        // The ! applies to the nullable flag before the ??. With
                        // EnableDocumentLock false and IsUserCabinetAdmin null, !null gives null,
                        // ?? gives true, and the user is blocked. Only an explicit true lets a
                        // user lock in a cabinet where locking is disabled.
                        if (!cabinetInfoOpetationResult.Result.IsUserCabinetAdmin ?? true)
                        {
                            dialogFactory.ShowMessageBox(Resources.DocumentLockDisabledInCabinetMessage,
                            Resources.ErrorDialogCaption,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                            return;
                        }
                    }
                }
                else
                {
                    dialogFactory.ShowMessageBox(errorMessage,
                        Resources.ErrorDialogCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }
            }
            else
            {
                dialogFactory.ShowMessageBox(cabinetIdOperationResult.StatusMessage,
                    Resources.ErrorDialogCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            // Uses the cached model flags, which avoids opening the dialog for a document already
            // known to be unavailable.
            if (selectedDocument.Model.IsCheckedOut)
            {
                dialogFactory.ShowMessageBox(Resources.CheckedOutDocumentCannotBeLocked,
                    Resources.ErrorDialogCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            if (selectedDocument.Model.IsLocked)
            {
                dialogFactory.ShowMessageBox(Resources.DocumentAlreadyLockedError,
                    Resources.ErrorDialogCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                // The lock status is re-read so the item shows the current lock holder after the
                // error.
                UpdateLockInformation(selectedDocument);
                return;
            }

            // The dialog view model is refreshed with the document id before the modal dialog
            // opens, and its Result is read after the dialog closes.
            lockDocumentDialogViewModel.Refresh(SelectedItem.Model.Id);
            dialogFactory.ShowDialog<LockDocumentDialog>(lockDocumentDialogViewModel);
            switch (lockDocumentDialogViewModel.Result.Status)
            {
                case OperationStatus.Ok:
                    UpdateLockInformation(selectedDocument);
                    return;
                case OperationStatus.RequestFailed:
                    // An HTTP 403 is replaced by the insufficient-rights message; otherwise the
                    // service's status message is shown.
                    dialogFactory.ShowMessageBox(lockDocumentDialogViewModel.Result.HttpStatusCode == 403 ? Resources.InsufficientRightsToLockDocumentError : lockDocumentDialogViewModel.Result?.StatusMessage,
                        Resources.ErrorDialogCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                case OperationStatus.CheckedOutDocument:
                    dialogFactory.ShowMessageBox(Resources.CheckedOutDocumentCannotBeLocked,
                        Resources.ErrorDialogCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                case OperationStatus.LockedDocument:
                    dialogFactory.ShowMessageBox(Resources.LockedDocumencannotBeLocked,
                        Resources.ErrorDialogCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    UpdateLockInformation(selectedDocument);
                    return;
                // Cancelling closes silently with no message and no refresh.
                case OperationStatus.Cancelled:
                    return;
            }

            // Any status not handled above falls through to a generic error showing the result's
            // status message.
            dialogFactory.ShowMessageBox(lockDocumentDialogViewModel.Result?.StatusMessage,
                Resources.ErrorDialogCaption,
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }

        private void UpdateLockInformation(FileItemViewModel fileItem)
        {
            // lockSemaphore lets only one refresh at a time update the model and menus; the
            // finally block releases it even when the service call throws.
            lockSemaphore.Wait();
            try
            {
                var operationResult = echoingServiceAdapter.GetDocumentLockStatus(fileItem.Model.Id);
                if (operationResult.IsSuccessful)
                {
                    // IsLocked is derived from LockInfo: a null lock record means the document is
                    // unlocked. On an unsuccessful result, nothing is changed.
                    fileItem.Model.LockInfo = operationResult.Result;
                    fileItem.Model.IsLocked = operationResult.Result != null;
                    fileItem.RefreshStatusImage();
                    UpdateLockMenuItems(fileItem);
                    // Passes the updated model to the command so that subscribers see the new lock
                    // state.
                    SelectedDocumentLockedStatusChanged.Execute(fileItem.Model);
                }
            }
            finally
            {
                lockSemaphore.Release();
            }
        }

        private void UpdateLockMenuItems(FileItemViewModel fileItem)
        {
            // Menus are only touched when fileItem is the current selection by reference, so
            // refreshing another item leaves them alone.
            if (ReferenceEquals(selectedItem, fileItem))
            {
                // A null Model counts as unlocked, which shows Lock and hides Unlock; the two
                // entries are always opposite.
                var isLocked = fileItem.Model?.IsLocked ?? false;
                IsLockMenuItemVisible = !isLocked;
                IsUnlockMenuItemVisible = isLocked;
            }
        }

        /// <summary>
        /// Opens the extended version information dialog for the selected document's id and
        /// version, then applies the result to the listed item.
        /// </summary>
        private void ShowEditProfileDialogDialog()
        {
            var selectedDocument = SelectedItem as FileItemViewModel;
            if (selectedDocument == null)
            {
                return;
            }

            var versionInformationDialogViewModel = viewModelFactory.CreateVersionInformationDialogViewModelExtended(selectedDocument.Model.Id, selectedDocument.Model.Version);
            dialogFactory.ShowDialog<VersionInformationDialogExtended>(versionInformationDialogViewModel);

            // A null DocumentInfo skips the local update, but the attribute-changed command below
            // can still run with that null value.
            if (versionInformationDialogViewModel.DocumentInfo != null)
            {
                // The name comparison ignores case. Renaming "Report" to "report" alone does not
                // update the item unless attributes also changed.
                if (!string.Equals(versionInformationDialogViewModel.DocumentInfo.Name, selectedDocument.Model.Name, StringComparison.OrdinalIgnoreCase)
                || versionInformationDialogViewModel.WereProfileAttributeChanged)
                {
                    // The item is updated only if it is still in directoryContent.
                    if (directoryContent.IndexOf(selectedDocument) >= 0)
                    {
                        selectedDocument.Name = versionInformationDialogViewModel.DocumentInfo.Name;
                        selectedDocument.EntryNameViewModel.UpdateOriginalName(selectedDocument.Name);
                        foreach (var attribute in versionInformationDialogViewModel.DocumentInfo.ProfileAttributes)
                        {
                            // Attributes are matched by Id; edited attributes that have no short
                            // entry on the model are skipped.
                            var docAttribute = selectedDocument.Model?.ProfileAttributesShort?.FirstOrDefault(attr => attribute?.Id.Equals(attr?.Id) == true);
                            if (docAttribute != null)
                            {
                                docAttribute.Value = attribute.GetValueString();
                                // Missing ticks become DateTime.MinValue instead of leaving the
                                // old date.
                                docAttribute.DateValue = attribute.DateTimeTicks.HasValue ? new DateTime(attribute.DateTimeTicks.Value) : DateTime.MinValue;
                                docAttribute.Description = attribute.GetDescription();
                                docAttribute.Values = attribute.GetAttributesList();
                                docAttribute.Descriptions = attribute.GetAttributesDescriptionsList();
                            }
                        }
                        // Raised once after the loop so that bound views refresh the attribute
                        // columns.
                        selectedDocument.RaisePropertyChanged(nameof(FileItemViewModel.ProfileAttributeShorts));
                    }
                }
            }

            if (versionInformationDialogViewModel.WereProfileAttributeChanged)
            {
                SelectedDocumentProfileAttributesChanged.Execute(versionInformationDialogViewModel.DocumentInfo);
            }
        }

        /// <summary>
        /// Uses the argument when it is a DirectoryContentItemViewModel; otherwise it falls back to
        /// SelectedItem only when the selection rules pass, and returns null when they fail.
        /// </summary>
        private DirectoryContentItemViewModel GetDirectoryForOpening(object directoryObject)
        {
            var directoryToUpdate = directoryObject as DirectoryContentItemViewModel;
            if (directoryToUpdate == null)
            {
                // With AllowContainerSelection false, this check passes. With it true, no selected
                // item may be a container, either by IsContainer or by its Nd item type.
                if (!AllowContainerSelection || SelectedItems.All(i => !i.IsContainer && !StorageItemInfo.IsNdContainerItem(i.Model?.ItemType)))
                {
                    // With EnableMultiSelect false, SelectedItem is taken. With it true, every
                    // selected item must be a container.
                    if (!EnableMultiSelect || SelectedItems.All(i => i.IsContainer))
                    {
                        directoryToUpdate = SelectedItem;
                    }
                }
            }

            return directoryToUpdate; 
        }
    }
}
