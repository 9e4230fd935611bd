/*
 * A partial view model that acts on the files selected in a directory listing. It copies links or
 * identifiers to the clipboard, opens version dialogs for one or several documents, and loads
 * directory contents as an observable. Accepted dialog results go to
 * SetSelectedVersionsAndAttachments, which packages the checked versions and attachments, sets the
 * confirmation flags and executes Open. Dialogs closed without acceptance can instead rebuild
 * listing entries through viewModelFactory, so the list shows the current version. OnViewUnloaded
 * clears the confirmation flags again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Extensions;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Enums;
using System.Runtime.CompilerServices;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.EmailData.Contracts.Models;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.EmailData.Contracts;
using ReactiveUI;
using StorageItemType = ZentaNor.Client.Common.Contracts.Models.StorageItemType;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public partial class NdItemsListViewModel : ViewModelReactiveObject
	{
		/// <summary>
		/// Returns a new list that is never null. In multi-select mode it holds every selected
		/// file. Otherwise it holds the single SelectedItem if that item is a file, or nothing.
		/// </summary>
		private List<FileItemViewModel> GetSelectedFiles()
		{
			List<FileItemViewModel> selectedFiles = null;

			if (EnableMultiSelect)
				selectedFiles = SelectedItems.OfType<FileItemViewModel>().ToList();
			else
			{
				selectedFiles = new List<FileItemViewModel>();

				if (SelectedItem is FileItemViewModel)
					selectedFiles.Add(SelectedItem as FileItemViewModel);
			}

			return selectedFiles;
		}

		/// <summary>
		/// The Reverse call reorders the caller's list in place. Paths that start at a search item
		/// or end at a favorite list give null. Otherwise the item ids are joined with '/', so ids
		/// a, b, c give "a/b/c".
		/// </summary>
		private string RetrieveSavingLocationPath(List<ItemViewModel> pathItems, bool isReversed)
		{
			if (isReversed)
				pathItems.Reverse();

			var lastPathItem = pathItems.LastOrDefault();

			if (pathItems.FirstOrDefault() is SearchItemViewModel || lastPathItem.Model.NullCheck(i => i.ItemType == StorageItemType.FavoriteList, true))
				return null;

			return string.Join(Path.AltDirectorySeparatorChar.ToString(), pathItems.Select(i => i.Id));
		}

		private void OnViewLoaded()
		{
			SelectedItems?.Clear();
		}

		private void OnViewUnloaded()
		{
			IsCheckedOutDocumentsConfirmed = false;
			IsDocumentContentActualityConfirmed = false;
		}

		private void CopyLinkToClipBoard()
		{
			// Only selected files whose Model is set are counted. With two or more, a single group
			// link covering all their identifiers is copied and the method returns. With exactly
			// one, that document's link is copied. With none, nothing is copied.
			var selectedFilesExceptVariableLength = selectedItems?.OfType<FileItemViewModel>();

			if (selectedFilesExceptVariableLength != null)
			{
				if (selectedFilesExceptVariableLength.Count(item => item.Model != null) > 1)
				{
					ndFileExplorerAdapter.CopyGroupLinkToClopboard(selectedFilesExceptVariableLength.Where(item => item.Model != null).Select<FileItemViewModel, string>((item => item.Model.Identifier)));

					return;
				}
			}

			if (selectedFilesExceptVariableLength != null)
			{
				if (selectedFilesExceptVariableLength.Any(item => item.Model != null))
				{
					ndFileExplorerAdapter.CopyDocumentLinkToClipboard(selectedFilesExceptVariableLength.First(item => item.Model != null).Model.Identifier);
				}
			}
		}

		private void CopyIdToClipboard()
		{
			// Follows the same counting rule as CopyLinkToClipBoard, but copies identifiers
			// instead of links.
			var selectedFilesExceptVariableLength = SelectedItems?.OfType<FileItemViewModel>();

			if (selectedFilesExceptVariableLength != null)
			{
				if (selectedFilesExceptVariableLength.Count(item => item.Model != null) > 1)
				{
					// Identifiers are joined by single spaces, so two files give "A B".
					ndFileExplorerAdapter.CopyMultipleDocumentsIdsToClipboard(string.Join(" ", selectedFilesExceptVariableLength.Where(item => item.Model != null).Select(item => item.Model.Identifier)));
					return;
				}
			}

			if (selectedFilesExceptVariableLength != null)
			{
				if (selectedFilesExceptVariableLength.Any(item => item.Model != null))
				{
					ndFileExplorerAdapter.CopyDocumentIdToClipboard(selectedFilesExceptVariableLength.First(item => item.Model != null).Model.Identifier);
				}
			}
		}

		private void OpenVersionsDetailsWindow()
		{
			var selectedFile = SelectedItem as FileItemViewModel;

			OpenVersionsDetailsWindow(selectedFile);
		}

		public void OpenVersionsDetailsWindow(FileItemViewModel selectedFile)
		{
			if (selectedFile == null)
				return;

			// selectedFile.Model must be set, because its id, identifier and name are read without
			// a check.
			var viewModel = viewModelFactory.CreateVersionsDetailDialogViewModel(selectedFile.Model.Id, selectedFile.Model.Identifier, selectedFile.Model.Name, IncludeAttachments,
																				EnableMultiSelect, VersionDetailDialogApplyButtonCaption, DocumentTypeFilter);

			viewModel.ShouldShowCheckoutConfirmation = ShouldShowCheckoutConfirmationDialog(new[] { selectedFile });
			viewModel.CheckedOutDocumentsConfirmationMessage = CheckedOutDocumentsConfirmationMessage;
			viewModel.ShowWarningForDocumentsWhichCanNotBeConvertedToPdf = ShowWarningForDocumentsWhichCanNotBeConvertedToPdf;
			viewModel.VersionDetailsDialogTitle = VersionDetailsDialogTitle;

			var dialogShow = dialogFactory.ShowDialog<VersionsDetailDialogWindow>(viewModel);

			// A true dialog result together with an Ok result opens the checked versions, and the
			// checked-out confirmation is treated as given. Any other outcome goes to the refresh
			// branch below.
			if (dialogShow == true)
			{
				if (viewModel.Result == DialogResult.Ok)
				{
					SetSelectedVersionsAndAttachments(viewModel.CheckedVersions, viewModel.CheckedAttachments, true);
				}
			}
			else
			{
				// The official version counts as changed when its number or extension differs from
				// the file model. When there is no official version, false is used instead.
				var latestVersionIsChanged = viewModel.OfficialVersion.NullCheck(v => v.VersionItem.Number != selectedFile.Model.Version || v.VersionItem.Extension != selectedFile.Model.Extension, false);

				if (latestVersionIsChanged)
				{
					ThinRefreshModel(selectedFile, viewModel.OfficialVersion, viewModel.VersionDetailsViewModel.VersionInfo);
				}

				// A changed label alone raises VersionsChanged, but only a changed number or
				// extension rebuilds the list entry.
				if (viewModel.LatestVersionLabelChanged || latestVersionIsChanged)
				{
					VersionsChanged.Execute(selectedFile.Model);
				}
			}
		}

		private void OpenMultiDocumentsAndAttachmentsSelection()
		{
			// Files are sorted by name, so the dialog lists the documents alphabetically.
			var selectedFiles = SelectedItems.OfType<FileItemViewModel>()
				.OrderBy(fileItem => fileItem.Name)
				.ToList();
			
			if (selectedFiles.Count == 0)
			{
				return;
			}

			var viewModel = injectionContainer.Resolve<MultipleSelectedDocumentsVersionsViewModel>();

			viewModel.OkButtonCaption = OpenButtonCaption;
			viewModel.DocumentTypeFilter = DocumentTypeFilter;
			viewModel.ShouldConfirmCheckedOutDocuments = ShouldConfirmCheckedOutDocuments;
			viewModel.SetDocuments(new List<DocumentVersionsAndAttachmentsViewModel>(selectedFiles.Select(file => new DocumentVersionsAndAttachmentsViewModel(file, exceptionLogger))));

			var dialogShow = dialogFactory.ShowDialog<MultipleSelectedDocumentsVersionsDialog>(viewModel);

			// Both conditions are needed: the dialog must return true and its Result must be Ok.
			if ((dialogShow.HasValue && dialogShow.Value) && viewModel.Result == DialogResult.Ok)
			{
				var checkedVersions = new List<VersionItemViewModel>();
				
				// Checked items from every document are merged into one list. Documents without a
				// version or attachment list are skipped.
				foreach(var document in viewModel.Documents.Where(document => document.Versions?.Items != null))
				{
					checkedVersions.AddRange(document.Versions.Items.Where(i => i.IsChecked).Cast<VersionItemViewModel>());
				}

				var checkedAttachments = new List<AttachmentItemViewModel>();

				foreach(var document in viewModel.Documents.Where(document => document.Attachments?.Items != null))
				{
					checkedAttachments.AddRange(document.Attachments.Items.Where(i => i.IsChecked).Cast<AttachmentItemViewModel>());
				}

				SetSelectedVersionsAndAttachments(checkedVersions, checkedAttachments, true);
			}
			else if (dialogShow.HasValue && viewModel.ShouldUpdateDocumentsOnDialogClose)
			{
				// Each affected entry is replaced by a new item built from its model. Files no
				// longer in DirectoryContent are skipped.
				selectedFiles.ToList().ForEach(item =>
				{
					var index = DirectoryContent.IndexOf(item);

					if (index >= 0)
						DirectoryContent[index] = viewModelFactory.CreateDirectoryContentItem(item.Model);
				});

				if (SelectedItems.Count > 0)
				{
					// Assigns a new empty collection instead of clearing the old one, and drops
					// the file name editors tied to the old selection.
					SelectedItems = new MtObservableCollection<DirectoryContentItemViewModel>();
					selectedFileNameEditors.Clear();
				}
			}
		}

		private void SetSelectedVersionsAndAttachments(IEnumerable<VersionItemViewModel> checkedVersions, IEnumerable<AttachmentItemViewModel> checkedAttachments, bool confirmCheckedOutDocuments)
		{
			var itemVersions = new MtObservableCollection<VersionItemViewModel>();
			var itemAttachments = new MtObservableCollection<AttachmentItemViewModel>();

			checkedVersions.NullCheck(versions => versions.ToList().ForEach(itemVersions.Add));
			checkedAttachments.NullCheck(attachments => attachments.ToList().ForEach(itemAttachments.Add));

			// An envelope is created only when at least one version or attachment is checked.
			// Otherwise the value is null, and Open runs without specific versions.
			CheckedVersionsAndAttachmentsForSelectedItem =
				(itemVersions.NullCheck(v => v.Any(), false) || itemAttachments.NullCheck(a => a.Any(), false)) ?
				new EnvelopeVersionsAndAttachments(itemVersions, itemAttachments) :
				null;

			// The flags are set before Open executes so that Open can read them.
			IsCheckedOutDocumentsConfirmed = confirmCheckedOutDocuments;
			IsDocumentContentActualityConfirmed = confirmCheckedOutDocuments;

			Open.Execute(null);
		}

		public void SetDocumentVersionToContextMenu(NdVersionList list)
		{
			if (list != null)
			{
				ExistingVersions = new ObservableCollection<NdVersion>();

				// Keeps the newest non-official versions, up to MAX_VERSION_ITEMS_COUNT. For
				// example, with versions 1 to 5, version 5 official and a limit of 3, this gives
				// 4, 3, 2.
				list.Items
					.Where(x => x.IsOfficial == false)
					.OrderByDescending(x => x.Number)
					.Take(MAX_VERSION_ITEMS_COUNT)
					.ToList()
					.ForEach(ExistingVersions.Add);

				// Single requires exactly one official version in the list. That version is placed
				// first, which gives 5, 4, 3, 2 in the example above.
				ExistingVersions.Insert(0, list.Items.Single(x => x.IsOfficial));
			}

			// These flags are set even when list is null, so the context menu always leaves its
			// loading state.
			ContextMenuLoading = false;
			CanShowContextSubMenu = true;
		}

		private void ThinRefreshModel(FileItemViewModel selectedFile, VersionItemViewModel officialVersion, VersionInformationModel versionInfo)
		{
			var items = DirectoryContent;
			// DocumentTypeFilter is a comma-separated list of extensions compared without case and
			// without trimming. With the filter "pdf,docx", the extension "PDF" matches. A file
			// whose new extension matches no entry is removed from the listing.
			if(!String.IsNullOrEmpty(DocumentTypeFilter) && DocumentTypeFilter.Split(',').All(e => !officialVersion.VersionItem.Extension.Equals(e, StringComparison.OrdinalIgnoreCase)))
			{
				items.Remove(selectedFile);
			}
			else
			{
				selectedFile.Model.Version = officialVersion.VersionItem.Number;
				selectedFile.Model.VersionLabel = officialVersion.VersionItem.VersionLabel;
				selectedFile.Model.LastModified = versionInfo.Modified;
				selectedFile.Model.Extension = officialVersion.VersionItem.Extension;

				// The model is updated in place, then its entry is replaced with a new item so the
				// view shows the change.
				var index = items.IndexOf(selectedFile);
				if (index >= 0)
					items[index] = viewModelFactory.CreateDirectoryContentItem(selectedFile.Model);
			}
		}

		private IObservable<LoadDirectoryContentResult> LoadDirectoryContent(bool isResultOfLoadingNewPortionOfItems, bool clearSkipTokenBeforeLoading, ItemViewModel directory)
		{
			try
			{
				// A null or non-container directory gives an immediate result with no items.
				if (!directory.NullCheck(d => d.IsContainer, false))
					return Observable.Return(new LoadDirectoryContentResult { IsResultOfLoadingNewPortionOfItems = isResultOfLoadingNewPortionOfItems });

				var sort = ProcessSortProperty(directory);

				// The filter is copied only for a fresh load, so loading further pages keeps the
				// filter the first page used.
				if (!isResultOfLoadingNewPortionOfItems)
					directory.DocumentTypeFilter = DocumentTypeFilter;

				// Clearing SkipToken makes the load start again from the first page.
				if (clearSkipTokenBeforeLoading)
					directory.SkipToken = null;

				// Observable.Create defers the work until something subscribes. Errors are logged
				// and turned into a result carrying LoadingException, so subscribers never receive
				// OnError.
				return Observable.Create((IObserver<LoadDirectoryContentResult> observer) => 
					CreateLoadDirectoryObservable(observer, directory, sort, isResultOfLoadingNewPortionOfItems))
						.Catch((Exception ex) =>
						{
							exceptionLogger.Log(ex, true, false);

							return Observable.Return(new LoadDirectoryContentResult {
								IsResultOfLoadingNewPortionOfItems = isResultOfLoadingNewPortionOfItems,
								LoadingException = ex
							});
						});
			}
			catch(Exception ex)
			{
				// Exceptions thrown before the observable is built, for example by
				// ProcessSortProperty, are returned in the same result shape but are not logged.
				return Observable.Return(new LoadDirectoryContentResult
				{
					IsResultOfLoadingNewPortionOfItems = isResultOfLoadingNewPortionOfItems,
					LoadingException = ex
				});
			}
		}
		
	}
}
