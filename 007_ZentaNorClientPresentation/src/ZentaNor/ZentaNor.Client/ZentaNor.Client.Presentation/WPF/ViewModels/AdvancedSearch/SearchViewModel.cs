/*
 * Holds the state of the simple search box: the criteria, the text and the container (cabinet or
 * folder) to search in. From this state it builds the watermark text and the SearchRequest
 * objects. LoadDataForSearching looks up the current user's primary cabinet on a background task
 * and caches it in primaryCabinet. The loaded cabinet becomes SearchContainer only if no container
 * has been chosen yet. The InitializeSearchContainer overloads derive the container from the
 * current selection and fall back to that cached cabinet, so they should run after a load.
 * ClearDataForSearching resets both fields and drops the user-error handler, so the next load
 * queries the server again.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.Controls;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class SearchViewModel : ViewModelReactiveObject
	{
		public const string LOCATION_SAERCH_FAILED_IMAGE = "pack://application:,,,/ZentaNor;component/Images/DirectoryContentIsNotAvailableImages/NoLocation.png";

		private readonly IDialogFactory dialogFactory;

		private readonly IMessageProvider messageProvider;

		private readonly INdFileExplorerAdapter ndFileExplorerAdapter;

		private readonly IExceptionLogger exceptionLogger;

		private readonly ObservableAsPropertyHelper<string> searchWatermarkPropertyHelper;

		private readonly ViewModelFactory viewModelFactory;

		private readonly ICabinetManagementAdapter cabinetManagementAdapter;

		private SearchCriteria selectedSearchCriteria;

		private string searchText;

		private SearchContainerInfo searchCabinet;

		private string searchByNameCaption;

		private string searchByIdCaption;

		private SearchContainerInfo primaryCabinet;

		/// <summary>
		/// Kept so the user-error handler is registered at most once between a load and the next
		/// clear.
		/// </summary>
		private IDisposable userErrorHandler;

		/// <summary>
		/// Set by ApplyNamingForEmailSearch and passed on to the advanced search dialog when it is
		/// opened.
		/// </summary>
		private bool shouldApplyNamigForEmailSearch;

		private string createdByCaptionWithoutDots;

		private string modifiedByCaption;

		public string SearchByNameCaption
		{
			get
			{
				return searchByNameCaption;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref searchByNameCaption, value, "SearchByNameCaption");
			}
		}

		public string SearchByIdCaption
		{
			get
			{
				return searchByIdCaption;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref searchByIdCaption, value, "SearchByIdCaption");
			}
		}

		public string SearchCreatedByCaption
		{
			get
			{
				return createdByCaptionWithoutDots;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref createdByCaptionWithoutDots, value, "SearchCreatedByCaption");
			}
		}

		public string SearchModifiedByCaption
		{
			get
			{
				return modifiedByCaption;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref modifiedByCaption, value, "SearchModifiedByCaption");
			}
		}

		public string SearchWatermark => searchWatermarkPropertyHelper.Value;

		public SearchCriteria SelectedSearchCriteria
		{
			get
			{
				return selectedSearchCriteria;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref selectedSearchCriteria, value, "SelectedSearchCriteria");
			}
		}

		public string SearchText
		{
			get
			{
				return searchText;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref searchText, value, "SearchText");
			}
		}

		public SearchContainerInfo SearchContainer
		{
			get
			{
				return searchCabinet;
			}
			private set
			{
				this.RaiseAndSetIfChanged(ref searchCabinet, value, "SearchContainer");
			}
		}

		public bool ShowExtendedDocumentTypesFiltersOnAdvancedSearch { get; set; }

		public IReactiveCommand<SearchContainerInfo> LoadDataForSearching { get; private set; }

		public IReactiveCommand<object> ClearDataForSearching { get; private set; }

		public SearchViewModel(IExceptionLogger exceptionLogger, IMessageProvider messageProvider, INdFileExplorerAdapter ndFileExplorerAdapter, IDialogFactory dialogFactory, ITaskFactoryHelper taskFactoryHelper, ViewModelFactory viewModelFactory, ICabinetManagementAdapter cabinetManagmentAdapter)
		{
			this.viewModelFactory = viewModelFactory;
			this.messageProvider = messageProvider;
			this.dialogFactory = dialogFactory;
			this.ndFileExplorerAdapter = ndFileExplorerAdapter;
			this.exceptionLogger = exceptionLogger;
			cabinetManagementAdapter = cabinetManagmentAdapter;
			selectedSearchCriteria = SearchCriteria.Name;
			searchText = string.Empty;
			searchCabinet = SearchContainerInfo.Empty;
			primaryCabinet = SearchContainerInfo.Empty;
			createdByCaptionWithoutDots = Resources.CreatedByCaptionWithoutDots;
			modifiedByCaption = Resources.ModifiedByCaptionWithoutDots;
			searchByNameCaption = Resources.DocumentNameCaption;
			searchByIdCaption = Resources.DocumentIDCaption;
			// Recomputed whenever SelectedSearchCriteria or SearchContainer changes. For a
			// container other than Empty, it fills the watermark format with the criteria caption
			// and the container name. When ContainerId is null or empty it uses the cabinet name
			// instead. For example, criteria ID with a cabinet named Legal and no ContainerId
			// yields the format filled with the ID caption and "Legal".
			searchWatermarkPropertyHelper = (from x in this.WhenAny((SearchViewModel x) => x.SelectedSearchCriteria, (SearchViewModel x) => x.SearchContainer, delegate(IObservedChange<SearchViewModel, SearchCriteria> searchCriteria, IObservedChange<SearchViewModel, SearchContainerInfo> container)
				{
					if (!container.Value.NullCheck((SearchContainerInfo c) => c == SearchContainerInfo.Empty, true))
					{
						return string.Format(Resources.SearchCabinetWatermark, GetSearchCriteriaCaption(searchCriteria.Value), string.IsNullOrEmpty(container.Value.ContainerId) ? container.Value.CabinetName : container.Value.ContainerName);
					}
					return Resources.SearchDefaultWatermark;
				})
				select x).ToProperty(this, (SearchViewModel x) => x.SearchWatermark).DisposeWith(this);
			// The handler is registered on the calling thread before the task starts. Inside the
			// task, a cached primary cabinet is returned at once; otherwise the ID and cabinet
			// info are fetched with blocking ToResult calls.
			LoadDataForSearching = ReactiveCommand.CreateAsyncTask((object _) =>
			{
				RegisterUserErrorHandler();
				return taskFactoryHelper.StartNew(delegate
				{
					if (primaryCabinet != null && primaryCabinet != SearchContainerInfo.Empty)
					{
						return primaryCabinet;
					}
					string id = ndFileExplorerAdapter.GetCurrentUserPrimaryCabinetId().ToResult();
					CabinetInfo result = cabinetManagementAdapter.GetCabinetInfo(id).ToResult();
					// The cached cabinet has no ContainerId and no Type, so a search built from it
					// has PerformContainerSearch false.
					primaryCabinet = new SearchContainerInfo
					{
						CabinetId = result.Id,
						CabinetName = result.Name,
						RepositoryId = result.RepositoryId,
						IsCollaborationSpacesEnacledForCabinet = result.IsCollaborationSpacesEnabled
					};
					return primaryCabinet;
				});
			}).DisposeWith(this);
			// Only an empty SearchContainer is filled. A container set by
			// InitializeSearchContainer before the load finishes is kept.
			LoadDataForSearching.Where((SearchContainerInfo cabinetInfo) => cabinetInfo != null && SearchContainer == SearchContainerInfo.Empty).Do(delegate(SearchContainerInfo cabinetInfo)
			{
				SearchContainer = cabinetInfo;
			}).Subscribe()
				.DisposeWith(this);
			// Failures of the background lookup arrive here and are logged; SearchContainer and
			// primaryCabinet keep their previous values.
			LoadDataForSearching.ThrownExceptions.Subscribe(delegate(Exception ex)
			{
				exceptionLogger.Log(ex);
			}).DisposeWith(this);
			ClearDataForSearching = ReactiveUI.ReactiveCommand.Create().OnExecuteCompleted(delegate
			{
				OnViewUnloaded();
			}).DisposeWith(this);
		}

		private void RegisterUserErrorHandler()
		{
			if (userErrorHandler == null)
			{
				// While registered, every UserError is answered with CancelOperation. DisposeWith
				// also ties the registration to this view model's own disposal.
				userErrorHandler = ZentaNor.Client.Common.Extensions.DisposableExtensions.DisposeWith(UserError.RegisterHandler((UserError _) => Observable.Return(RecoveryOptionResult.CancelOperation)), this);
			}
		}

		private void UnregisterUserErrorHandler()
		{
			userErrorHandler?.Dispose();
			userErrorHandler = null;
		}

		/// <summary>
		/// Resetting primaryCabinet makes the next LoadDataForSearching fetch the primary cabinet
		/// again instead of reusing it.
		/// </summary>
		private void OnViewUnloaded()
		{
			SearchContainer = SearchContainerInfo.Empty;
			primaryCabinet = SearchContainerInfo.Empty;
			UnregisterUserErrorHandler();
		}

		/// <summary>
		/// Unlisted criteria give an empty caption, so the watermark is still formatted with a
		/// blank criteria part.
		/// </summary>
		private string GetSearchCriteriaCaption(SearchCriteria searchCriteria)
		{
			switch (searchCriteria)
			{
			case SearchCriteria.ID:
				return SearchByIdCaption;
			case SearchCriteria.Name:
				return SearchByNameCaption;
			case SearchCriteria.CreatedBy:
				return SearchCreatedByCaption;
			case SearchCriteria.Everything:
				return Resources.EverythingCaption;
			case SearchCriteria.ModifiedBy:
				return SearchModifiedByCaption;
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// PerformContainerSearch is true only for Cabinet, MasterFolder, Folder and Container
		/// types; a null Type gives false. Exactly one request field is filled, chosen by the
		/// criteria, and the others stay unset.
		/// </summary>
		private SearchRequest ToSearchRequest()
		{
			SearchRequest searchRequest = new SearchRequest
			{
				CabinetId = SearchContainer.CabinetId,
				ContainerId = SearchContainer.ContainerId,
				PerformContainerSearch = ((SearchContainer.Type == StorageItemType.Cabinet || SearchContainer.Type == StorageItemType.MasterFolder || SearchContainer.Type == StorageItemType.Folder || SearchContainer.Type == StorageItemType.Container) ? true : false)
			};
			// Trimming through the property raises a change notification and also updates the
			// field. The branches below therefore read the trimmed text, so "  report " becomes
			// "report".
			SearchText = searchText.Trim();
			switch (SelectedSearchCriteria)
			{
			case SearchCriteria.Name:
				searchRequest.Name = searchText;
				break;
			case SearchCriteria.ID:
				searchRequest.Ids = SearchRequest.ParseIdForSearching(SearchText);
				break;
			case SearchCriteria.CreatedBy:
				searchRequest.CreatedBy = searchText;
				break;
			case SearchCriteria.Everything:
				searchRequest.FullTextSearch = searchText;
				break;
			case SearchCriteria.ModifiedBy:
				searchRequest.ModifiedBy = searchText;
				break;
			}
			return searchRequest;
		}

		/// <summary>
		/// Returns null for blank text. With ID criteria it also returns null, after showing an
		/// error, when the text does not parse into IDs. On success, the box text is rewritten to
		/// the normalized ID string.
		/// </summary>
		public SearchRequest GetSearchRequest()
		{
			if (string.IsNullOrWhiteSpace(SearchText))
			{
				return null;
			}
			SearchRequest searchRequest = ToSearchRequest();
			if (selectedSearchCriteria == SearchCriteria.ID)
			{
				if (searchRequest.Ids == null)
				{
					messageProvider.ShowError(Resources.InvalidDocumentIdMessage);
					return null;
				}
				SearchText = SearchRequest.GetDocumentIdsString(searchRequest.Ids);
			}
			return searchRequest;
		}

		public string GetSearchId(SearchItemViewModel searchItemViewModel)
		{
			// A null SearchRequest or null Ids makes the count null, which is not 1, so those
			// cases also return null. Two or more IDs return null as well.
			if (searchItemViewModel.SearchRequest?.Ids?.Count() != 1)
			{
				return null;
			}
			return searchItemViewModel.SearchRequest.Ids.First();
		}

		/// <summary>
		/// Only the three captions and the flag change here; the flag is handed on to the advanced
		/// dialog later.
		/// </summary>
		public void ApplyNamingForEmailSearch()
		{
			SearchByNameCaption = Resources.EmailNameCaption;
			SearchCreatedByCaption = Resources.EmailCreatedByCaption;
			SearchModifiedByCaption = Resources.EmailModifiedByCaption;
			shouldApplyNamigForEmailSearch = true;
		}

		/// <summary>
		/// The current simple-search state seeds the dialog. The result is null when initialization
		/// fails or the dialog is not confirmed; a null dialog result counts as not confirmed.
		/// </summary>
		public SearchRequest GetAdvancedSearchRequest(SearchContainerInfo searchContainerInfo)
		{
			AdvancedSearchDialogViewModel advancedSearchDialogViewModel = viewModelFactory.CreateAdvancedSearchDialogViewModel(ToSearchRequest(), ShowExtendedDocumentTypesFiltersOnAdvancedSearch);
			if (advancedSearchDialogViewModel.InitializeCabinetInfoAndLoadData(searchContainerInfo))
			{
				if (shouldApplyNamigForEmailSearch)
				{
					advancedSearchDialogViewModel.ApplyNamingForEmailSearch();
				}
				if (dialogFactory.ShowDialog<AdvancedSearchDialogWindow>(advancedSearchDialogViewModel).GetValueOrDefault())
				{
					return advancedSearchDialogViewModel.AdvancedSearchParameterViewModel.ToSearchRequest();
				}
			}
			return null;
		}

		/// <summary>
		/// The same instance is returned after its request is replaced and its child items are
		/// reset.
		/// </summary>
		public SearchItemViewModel UpdateSearchParameters(SearchItemViewModel viewModel, SearchRequest searchRequest)
		{
			viewModel.SearchRequest = searchRequest;
			viewModel.ResetChildItems();
			return viewModel;
		}

		/// <summary>
		/// A selected search item keeps its own container. Without cabinet info, the cached primary
		/// cabinet is used. When the selected item is the cabinet itself (exact ID match),
		/// ContainerId and ContainerName are null, so the search covers the whole cabinet.
		/// </summary>
		public void InitializeSearchContainer(CabinetInfo cabinetInfo, ItemViewModel selectedItem)
		{
			if (selectedItem is SearchItemViewModel)
			{
				SearchContainer = (selectedItem as SearchItemViewModel).SearchContainerInfo;
				return;
			}
			if (cabinetInfo == null)
			{
				SearchContainer = primaryCabinet;
				return;
			}
			string containerId = (cabinetInfo.Id.Equals(selectedItem.Model?.Id) ? null : selectedItem.Model?.Id);
			SearchContainer = new SearchContainerInfo
			{
				CabinetId = cabinetInfo.Id,
				CabinetName = cabinetInfo.Name,
				IsCollaborationSpacesEnacledForCabinet = cabinetInfo.IsCollaborationSpacesEnabled,
				ContainerName = (string.IsNullOrEmpty(containerId) ? null : selectedItem.Name),
				RepositoryId = cabinetInfo.RepositoryId,
				ContainerId = containerId,
				Type = selectedItem.Model?.ItemType
			};
		}

		/// <summary>
		/// A null address bar leaves SearchContainer unchanged. The cabinet is the first NdPathItem
		/// tag whose type is a cabinet. Once a cabinet is found, the path must also contain a
		/// repository item, because First throws otherwise.
		/// </summary>
		public void InitializeSearchContainer(List<AddressBarItemViewModel> addressBarItems, ItemViewModel selectedItem)
		{
			if (selectedItem is SearchItemViewModel)
			{
				SearchContainer = (selectedItem as SearchItemViewModel).SearchContainerInfo;
			}
			else
			{
				if (addressBarItems == null)
				{
					return;
				}
				NdPathItem cabinetPathItem = addressBarItems.Select((AddressBarItemViewModel item) => item.Tag).OfType<NdPathItem>().FirstOrDefault((NdPathItem path) => path.Type.IsCabinet());
				if (cabinetPathItem == null)
				{
					SearchContainer = primaryCabinet;
					return;
				}
				NdPathItem repositoryPathItem = addressBarItems.Select((AddressBarItemViewModel item) => item.Tag).OfType<NdPathItem>().First((NdPathItem path) => path.Type == StorageItemType.Repository);
				string containerId = (cabinetPathItem.Id.Equals(selectedItem.Model?.Id) ? null : selectedItem.Model?.Id);
				SearchContainer = new SearchContainerInfo
				{
					CabinetId = cabinetPathItem.Id,
					CabinetName = cabinetPathItem.Name,
					IsCollaborationSpacesEnacledForCabinet = cabinetPathItem.IsCollaborationSpacesEnabled,
					ContainerName = (string.IsNullOrEmpty(containerId) ? null : selectedItem.Name),
					RepositoryId = repositoryPathItem.Id,
					ContainerId = containerId,
					Type = selectedItem.Model?.ItemType
				};
			}
		}

		/// <summary>
		/// Any exception during the lookup is logged and leaves SearchContainer unchanged.
		/// </summary>
		public void InitializeSearchContainer(ItemViewModel treeViewitem)
		{
			try
			{
				if (treeViewitem is SearchItemViewModel)
				{
					SearchContainer = (treeViewitem as SearchItemViewModel).SearchContainerInfo;
					return;
				}
				ItemViewModel parentCabinet = treeViewitem.GetParentCabinet();
				if (parentCabinet == null)
				{
					SearchContainer = primaryCabinet;
					return;
				}
				// A container ID is kept only when the item is a container, allows searching
				// within it, and is not the parent cabinet itself; otherwise the search covers the
				// whole cabinet.
				string containerId = ((!treeViewitem.IsContainer || !treeViewitem.AllowSearchWithinContainer || parentCabinet.Id.AreIdsEqual(treeViewitem.Model?.Id)) ? null : treeViewitem.Model?.Id);
				SearchContainer = new SearchContainerInfo
				{
					CabinetId = parentCabinet.Id,
					CabinetName = parentCabinet.Name,
					ContainerName = (string.IsNullOrEmpty(containerId) ? null : treeViewitem.Name),
					RepositoryId = parentCabinet.Parent.Id,
					ContainerId = containerId,
					Type = treeViewitem.Model?.ItemType,
					IsCollaborationSpacesEnacledForCabinet = (parentCabinet.Model?.IsCollaborationSpacesEnabled ?? false)
				};
			}
			catch (Exception ex)
			{
				exceptionLogger.Log(ex);
			}
		}
	}
}
