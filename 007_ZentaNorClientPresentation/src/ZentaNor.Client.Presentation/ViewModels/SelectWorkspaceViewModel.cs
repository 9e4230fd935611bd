/*
 * Drives the "go to workspace" dialog: it picks the cabinet to preselect, fills the cabinet
 * drop-down and reloads profile attributes whenever the selected cabinet changes.
 * InitializeViewModel stores the repositories and navigated item, and it must run before
 * InitializeDialogParameters reads them. InitializeDialogParameters gathers cabinets and the
 * preferred cabinet id on asyncSchedulerInstance, then fills CabinetsList and sets
 * SelectedCabinet. Setting SelectedCabinet triggers LoadProfileAttributes, which is given
 * RetrieveLastSuggestedWorkspace to obtain previously suggested values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ReactiveUI;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using System.Reactive.Subjects;
using System.Windows;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class SelectWorkspaceViewModel : BaseAddWorkspaceDialogViewModel
	{
		protected readonly INdFileExplorerAdapter Adapter;
		private readonly IEchoingServiceAdapter echoingServiceAdapter;
		private readonly CabinetHelper cabinetHelper;
		private readonly IScheduler asyncSchedulerInstance;
		private List<ItemViewModel> repositories;
		private ItemViewModel currentNavigatedItem;
		private bool isDropDownVisible;
		private string primaryCabinetId;
		protected string suggestiveEmailAddress;

		public IReactiveCommand<object> SetFocusToFirstProfileAttributeFieldCommand { get; private set; }

		public ReactiveList<StorageItemInfo> CabinetsList { get; set; }

		public bool IsDropDownVisible
		{
			get => isDropDownVisible;
			private set => this.RaiseAndSetIfChanged(ref isDropDownVisible, value);
		}

		public string PrimaryCabinetId
		{
			get => primaryCabinetId;
			set => primaryCabinetId = value;
		}

		public SelectWorkspaceViewModel(IMessageProvider messageProvider, ViewModelFactory viewModelFactory, ICabinetManagementAdapter cabinetManagementAdapter,
			IExceptionLogger exceptionLogger, INdFileExplorerAdapter adapter, IScheduler asyncSchedulerInstance, WorkspaceRetainedAttributesViewModel selectWorkspaceRetainedAttributesViewModel,
			IEchoingServiceAdapter echoingServiceAdapter, CabinetHelper cabinetHelper, IDialogFactory dialogFactory, IInjectionContainer container, IInternetConnectionAdapter internetConnectionAdapter)
			: base(messageProvider, viewModelFactory, cabinetManagementAdapter, exceptionLogger, echoingServiceAdapter, dialogFactory, container, internetConnectionAdapter, asyncSchedulerInstance)
		{
			Adapter = adapter;
			this.asyncSchedulerInstance = asyncSchedulerInstance;
			this.echoingServiceAdapter = echoingServiceAdapter;
			this.cabinetHelper = cabinetHelper;
			SelectWorkspaceRetainedAttributesViewModel = selectWorkspaceRetainedAttributesViewModel;
			DialogTitle = Properties.Resources.GoToWorkspaceCaption;

			// Each non-null SelectedCabinet, including the one set during initialization, reloads
			// the profile attributes for that cabinet.
			this.WhenAnyValue(vm => vm.SelectedCabinet)
				.Where(value => value != null)
				.SubscribeUISafe(_ => LoadProfileAttributes(RetrieveLastSuggestedWorkspace), exceptionLogger)
				.DisposeWith(this);

			CabinetsList = new ReactiveList<StorageItemInfo>();

			// Puts the first profile attribute view model into edit mode, with each step wrapped
			// in NullCheck.
			SetFocusToFirstProfileAttributeFieldCommand = ReactiveCommand.Create().OnExecuteCompleted(_ =>
				ProfileAttributeViewModels.NullCheck(pa => pa.FirstOrDefault().NullCheck(p => p.IsInEditMode = true)));
		}

		/// <summary>
		/// Workspaces are created by adding them to the recent list from the cabinet id and the
		/// parent and child attribute values.
		/// </summary>
		protected override OperationResult<StorageItemInfo> CreateWorkspace(string cabinetId, string parentAttributeValue, string childAttributeValue) => CabinetManagementAdapter.AddWorkspaceToRecentByProfile(cabinetId, parentAttributeValue, childAttributeValue);

		/// <summary>
		/// Must be called before InitializeDialogParameters: the stored repositories are enumerated
		/// there, so a null list would throw in the foreach.
		/// </summary>
		public void InitializeViewModel(List<ItemViewModel> repositories, ItemViewModel currentNavigatedItem, bool useBeginWithSearch = true, bool includeClosedItems = false)
		{
			this.repositories = repositories;
			this.currentNavigatedItem = currentNavigatedItem;
			this.enableLookup = useBeginWithSearch;
			this.allowClosedLookupValues = includeClosedItems;
		}

		protected override void InitializeDialogParameters()
		{
			IsLoadingData = true;
			// The cabinet lookups run on asyncSchedulerInstance, and only the UI-facing properties
			// are set in the subscription below.
			Observable.Start(() =>
				{
					PrimaryCabinetId = Adapter.GetCurrentUserPrimaryCabinetId().Result;
					var cabinetsList = GetAllCabinetsWithWorkspaces();
					var cabinetId = default(string);
					// A last suggested workspace is looked up only for a non-empty suggestive
					// email address, and its cabinet is used only if that cabinet is among the
					// listed cabinets.
					if (!string.IsNullOrEmpty(suggestiveEmailAddress))
					{
						var operationLastSuggestiveWorkspace = Adapter.GetLastSuggestedWorkspace(suggestiveEmailAddress, null, null);
						if (operationLastSuggestiveWorkspace.HasResult && cabinetsList.Where(cabinet => cabinet.Id == operationLastSuggestiveWorkspace.Result.CabinetId).Any())
						{
							cabinetId = operationLastSuggestiveWorkspace.Result.CabinetId;
						}
					}

					// Fallback order for the preselected cabinet: the suggested cabinet, then the
					// parent cabinet of the navigated item, then the user's primary cabinet.
					cabinetId = cabinetId ?? cabinetHelper.GetParentCabinetId(currentNavigatedItem) ?? primaryCabinetId;
					return new { SelectedCabinetId = cabinetId, CabinetsList = cabinetsList };
				},
					asyncSchedulerInstance)
				.Catch((Exception ex) =>
				{
					ExceptionLogger.Log(ex);
					// On failure the exception is logged and the empty sequence emits no value, so
					// the list stays empty and base.InitializeDialogParameters is not called.
					return Observable.Empty(new
						{ SelectedCabinetId = (string)null, CabinetsList = (List<StorageItemInfo>)null });
				})
				.Finally(() => IsLoadingData = false)
				.SubscribeUISafe(cabinetsInfo =>
				{
					// The drop-down is hidden only when exactly one cabinet exists: with 1 cabinet
					// it is hidden, with 0 or 3 it is shown.
					IsDropDownVisible = cabinetsInfo.CabinetsList.Count != 1;
					CabinetsList.AddRange(
						cabinetsInfo.CabinetsList
							.OrderBy(cab => cab.Name));

					// If the preferred id is not in the list, the alphabetically first cabinet is
					// selected. First() throws when the list is empty.
					SelectedCabinet = CabinetsList.FirstOrDefault(cab => cab.Id == cabinetsInfo.SelectedCabinetId) ?? CabinetsList.First();

					base.InitializeDialogParameters();
				}, ExceptionLogger)
				.DisposeWith(this);
		}

		/// <summary>
		/// Collects cabinets across every stored repository. Non-cabinet items are dropped.
		/// External members keep only cabinets whose membership entry allows it, and everyone else
		/// keeps every cabinet.
		/// </summary>
		protected virtual List<StorageItemInfo> GetAllCabinetsWithWorkspaces()
		{
			var result = new List<StorageItemInfo>();
			var membershipOperation = Adapter.GetMembership();
			foreach (var repository in repositories)
			{
				var repositoryInformation =
					membershipOperation.Result?.Repositories?.FirstOrDefault(repo => repo.Guid.AreIdsEqual(repository.Id));
				// If the membership result or the repository entry is missing, isExternal is false
				// and all of that repository's cabinets are kept.
				var isExternal = repositoryInformation is { UserType: UserType.External };
				// A WaitItemViewModel as the first child means the children have not been loaded
				// yet, so the directories are fetched from the adapter. Otherwise the models of
				// the loaded child view models are used.
				var resultList = (repository.Children.FirstOrDefault() is WaitItemViewModel
					? Adapter.GetDirectories(repository.Model).ToResultOrException()
					: repository.Children.Select(vm => vm.Model));

				result.AddRange(resultList.Where(cab =>
					{
						if (cab.ItemType == StorageItemType.Cabinet)
						{
							if (isExternal)
							{
								var cabinetInformation = repositoryInformation.Cabinets.FirstOrDefault(cabinet => cabinet.Guid.Equals(cab.Id));
								// An external user keeps a cabinet if collaboration space is
								// disabled, or if it is enabled and externals can reach
								// workspaces. A cabinet with no membership entry is excluded.
								return cabinetInformation is { IsCollaborationSpaceEnabled: false } or { IsCollaborationSpaceEnabled: true, IsExternalHasAccessToWorkspaces: true };
							}
							return true;
						}
						return false;
					}));
				}
				return result;
		}


		/// <summary>
		/// Returns the last suggested workspace for the selected cabinet only when the retain mode
		/// differs from its default value; otherwise it returns null.
		/// </summary>
		private RecentLocationStorageInfo RetrieveLastSuggestedWorkspace()
		{
			return echoingServiceAdapter.GetRetainProfileAttributesMode() != default(RetainProfileAttributeMode)
				? Adapter.GetLastSuggestedWorkspace(suggestiveEmailAddress, null, SelectedCabinet?.Id).Result
				: null;
		}
	}
}
