/*
 * A view model for a chips-style filter box that keeps an observable list of selected filter chips
 * plus one editor item for typed text, and exposes both through a single CompositeCollection for
 * binding. Initialize must run before any other member, because it creates the collections and
 * wires every command. FilterMenuItems and ExclusiveFiltersMenuItems are assigned from outside
 * this class and drive matching, highlighting and enabled state. Most changes to the chip list go
 * through UpdateSelectedItemsCollection, which then recalculates each menu item's enabled state,
 * while a collection-change subscription keeps HasSelectedFilters in step. Exclusive filters are
 * kept apart: selecting a menu item or typing a value while an exclusive chip is present clears
 * the selection first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ChipsComboBoxFilter
{
	public abstract class BaseChipsComboBoxFilterViewModel : ViewModelReactiveObject
	{
		protected IExceptionLogger ExceptionLogger;

		/// <summary>
		/// Editor item whose caption holds the text being typed; it is the only element of the
		/// second container, so it always shows after the chips.
		/// </summary>
		protected ChipsComboBoxFilterItem NewFilterItem;

		/// <summary>
		/// Created in Initialize, so it is null until then.
		/// </summary>
		private ObservableCollection<ChipsComboBoxFilterItem> selectedFilters;
		
		private bool isInEditMode;
		private bool isDropDownOpened;
		private ChipsComboBoxFilterMenuItem highlightedMenuItem;
		private bool hasSelectedFilters;
		private List<ChipsComboBoxFilterMenuItem> filterMenuItems;
		private List<ChipsComboBoxFilterMenuItem> exclusiveFiltersMenuItems;

		public BaseChipsComboBoxFilterViewModel(IExceptionLogger logger)
		{
			this.ExceptionLogger = logger;
		}

		/// <summary>
		/// When false, typed text never becomes a chip and SetFilters only accepts values that some
		/// menu item represents.
		/// </summary>
		public bool AllowCustomFilterItems { get; protected set; }

		/// <summary>
		/// Clears the typed text as well as every chip, and the removal recalculates menu enabled
		/// state.
		/// </summary>
		public virtual void ClearSelection()
		{
			this.NewFilterItem.FilterItemCaption = string.Empty;

			RemoveSelectedFilters();
		}

		public virtual List<ValuesFilter> GetFilters()
		{
			return this.selectedFilters.Select(i => i.FilterModel).ToList();
		}

		/// <summary>
		/// Adds to the current chips without clearing them; a null or empty list is ignored.
		/// </summary>
		public virtual void SetFilters(List<ValuesFilter> filters)
		{
			if (filters == null || !filters.Any())
			{
				return;
			}

			// Only the first exclusive filter is used, and any other filters in the list are
			// dropped, because the method returns after handling it.
			var exclusiveFilter = filters.FirstOrDefault(i => i.IsExclusive);

			if (exclusiveFilter != null)
			{
				ChipsComboBoxFilterItem appropriateFilterFromMenuItem = GetFilterRepresentedInExclusiveMenuItem(exclusiveFilter);

				if (appropriateFilterFromMenuItem != null)
				{
					this.UpdateSelectedItemsCollection(() => this.selectedFilters.Add(appropriateFilterFromMenuItem));
				}

				return;
			}

			this.UpdateSelectedItemsCollection(() =>
			{
				foreach (var filter in filters)
				{
					if (this.AllowCustomFilterItems)
					{
						// In custom mode each filter becomes a chip built from its first value
						// only, with no menu lookup.
						this.selectedFilters.Add(new ChipsComboBoxFilterItem(filter.FilterValues.FirstOrDefault()));
						continue;
					}

					var appropriateFilter = GetFilterRepresentedInMenuItem(filter);

					if (appropriateFilter != null)
					{
						selectedFilters.Add(appropriateFilter);
					}
				}
			});
		}

		/// <summary>
		/// Uses the same exclusive-menu lookup as SetFilters, so a caller can learn in advance
		/// whether an exclusive filter would be dropped; a null list or one without exclusive
		/// filters returns true.
		/// </summary>
		public bool CheckFiltersCanBeApplied(List<ValuesFilter> filters)
		{
			var exclusiveFilter = filters?.FirstOrDefault(i => i.IsExclusive);

			if (exclusiveFilter == null)
			{
				return true;
			}

			return GetFilterRepresentedInExclusiveMenuItem(exclusiveFilter) != null;
		}

		public virtual void Initialize()
		{
			this.FilterItems = new CompositeCollection();
			this.selectedFilters = new ObservableCollection<ChipsComboBoxFilterItem>();

			// The container wraps the same observable collection, so adding or removing chips
			// shows up directly in FilterItems.
			var selectedItemsContainer = new CollectionContainer
			{
				Collection = this.selectedFilters
			};

			NewFilterItem = new ChipsComboBoxFilterItem();

			var newFilterItemContainer = new CollectionContainer
			{
				Collection = new ChipsComboBoxFilterItem[]
				{
					NewFilterItem
				}
			};

			FilterItems.Add(selectedItemsContainer);
			FilterItems.Add(newFilterItemContainer);

			this.ClearSelectionCommand = ReactiveCommand.Create(null);

			this.ClearSelectionCommand.SubscribeUISafe(_ =>
			{
				this.ClearSelection();
			}, this.ExceptionLogger)
				.DisposeWith(this);

			this.RemoveFilterItemCommand = ReactiveCommand.Create(null);

			// A parameter that is not a chip becomes null, and removing null changes nothing.
			this.RemoveFilterItemCommand.Select(item => item as ChipsComboBoxFilterItem)
				.SubscribeUISafe(filterItem => 
				{
					this.UpdateSelectedItemsCollection(() => selectedFilters.Remove(filterItem));
				}, this.ExceptionLogger)
				.DisposeWith(this);


			this.ApplyValueCommand = ReactiveCommand.Create(null);

			// The parameter is cast to bool, so the view must pass a boolean telling whether Enter
			// triggered the apply.
			this.ApplyValueCommand.SubscribeUISafe(isAppliedByEnterClick =>
			{
				this.UpdateSelectedItemsCollection(() => this.CreateFilterFromEditor((bool)isAppliedByEnterClick));
			}, this.ExceptionLogger)
				.DisposeWith(this);


			this.MenuItemMouseClickCommand = ReactiveCommand.Create(null);

			// A mouse click is treated like Enter, so the highlighted item is selected if the
			// drop-down is open.
			this.MenuItemMouseClickCommand.SubscribeUISafe(_ =>
			{
				this.UpdateSelectedItemsCollection(() => this.CreateFilterFromEditor(true));
			}, this.ExceptionLogger)
				.DisposeWith(this);

			this.HighlightMenuItemCommand = ReactiveCommand.Create(null);

			// Null, already highlighted and disabled items are skipped, so hovering over them does
			// not move the highlight.
			this.HighlightMenuItemCommand.Select(item => item as ChipsComboBoxFilterMenuItem)
				.Where(menuItem => menuItem != null && menuItem != this.highlightedMenuItem && menuItem.IsEnabled)
				.SubscribeUISafe(menuItem =>
				{
					this.HighlightedMenuItem = menuItem;
				}, this.ExceptionLogger)
				.DisposeWith(this);

			this.RemoveLastFilterItemCommand = ReactiveCommand.Create(null);

			this.RemoveLastFilterItemCommand.SubscribeUISafe(arg =>
			{
				// Backspace in an empty editor removes the last chip and closes the drop-down;
				// otherwise the key goes to the input element passed as parameter, so normal text
				// deletion still works.
				if (this.selectedFilters.Any() && string.IsNullOrWhiteSpace(NewFilterItem.FilterItemCaption))
				{
					this.UpdateSelectedItemsCollection(() => this.selectedFilters.Remove(this.selectedFilters.Last()));
					this.IsDropDownOpened = false;

					return;
				}

				EditingCommands.Backspace.Execute(null, (IInputElement)arg);
			}, this.ExceptionLogger)
				.DisposeWith(this);

			this.GoToEditModeCommand = ReactiveCommand.Create(null);

			this.GoToEditModeCommand.SubscribeUISafe(_ =>
				{
					this.ChangeEditingState(true);
				}, this.ExceptionLogger)
				.DisposeWith(this);
			
			this.ClearNewItemCommand = ReactiveCommand.Create(null);
			
			this.ClearNewItemCommand.SubscribeUISafe(_ =>
				{
					this.NewFilterItem.FilterItemCaption = string.Empty;
					this.IsDropDownOpened = false;
				}, this.ExceptionLogger)
				.DisposeWith(this);
			
			this.LeaveEditModeCommand = ReactiveCommand.Create(null);

			this.LeaveEditModeCommand.SubscribeUISafe(_ =>
				{
					// Passes false so the typed text can become a chip, but no menu item is
					// selected and no search is run.
					this.CreateFilterFromEditor(false);
					this.ChangeEditingState(false);
				}, this.ExceptionLogger)
				.DisposeWith(this);
			
			this.SelectNextElementInDropDownOrOpenDropDown = ReactiveCommand.Create(null);

			// The same command is split on IsDropDownOpened: while closed it opens the drop-down,
			// while open it moves the highlight down.
			this.SelectNextElementInDropDownOrOpenDropDown.Where(_ => !this.IsDropDownOpened)
				.SubscribeUISafe(_ =>
				{
					this.IsDropDownOpened = true;
				}, this.ExceptionLogger)
				.DisposeWith(this);
				
			this.SelectNextElementInDropDownOrOpenDropDown.Where(_ => this.IsDropDownOpened)
				.SubscribeUISafe(_ =>
				{
					this.ChangeSelectionOnDropDown(1);
				}, this.ExceptionLogger)
				.DisposeWith(this);

			this.SelectPreviousElementInDropDown = ReactiveCommand.Create(null);

			this.SelectPreviousElementInDropDown.SubscribeUISafe(_ =>
				{
					this.ChangeSelectionOnDropDown(-1);
				}, this.ExceptionLogger)
				.DisposeWith(this);

			// Switch keeps only the CollectionChanged subscription of the collection currently
			// observed, dropping the previous one, and each change recomputes HasSelectedFilters.
			this.WhenAnyValue(x => x.selectedFilters)
				.Select(collection =>
				{
					return Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
						ev => collection.CollectionChanged += ev,
						ev => collection.CollectionChanged -= ev);
				})
				.Switch()
				.SubscribeUISafe(_ => 
				{
					this.HasSelectedFilters = this.selectedFilters.Any();
				}, this.ExceptionLogger)
				.DisposeWith(this);
		}

		/// <summary>
		/// Builds a menu item holding one chip that carries its own caption and the exclude and
		/// exclusive flags.
		/// </summary>
		protected ChipsComboBoxFilterMenuItem CreateFilterMenuItem(string menuItemHeader,
			FilterMenuItemType filterMenuItemType,
			string filterItemHeader,
			bool isExcludeFilter,
			bool isExclusive,
			List<string> filterValues)
		{
			var result = new ChipsComboBoxFilterMenuItem(menuItemHeader, filterMenuItemType);
			result.FilterItems.Add(new ChipsComboBoxFilterItem(filterItemHeader, isExcludeFilter, isExclusive, filterValues));

			return result;
		}

		/// <summary>
		/// Builds a menu item holding one plain chip for each value; an empty list gives a menu
		/// item with no chips.
		/// </summary>
		protected ChipsComboBoxFilterMenuItem CreateFilterMenuItem(string menuItemHeader,
			FilterMenuItemType filterMenuItemType,
			List<string> filterValues)
		{
			var result = new ChipsComboBoxFilterMenuItem(menuItemHeader, filterMenuItemType);

			foreach (var item in filterValues)
			{
				result.FilterItems.Add(new ChipsComboBoxFilterItem(item));
			}

			return result;
		}

		/// <summary>
		/// Removes chips one at a time from the end, so the collection raises one removal
		/// notification per item rather than a reset.
		/// </summary>
		private void RemoveSelectedFilters()
		{
			this.UpdateSelectedItemsCollection(() =>
			{
				var item = this.selectedFilters.LastOrDefault();

				while (item != null)
				{
					this.selectedFilters.Remove(item);
					item = this.selectedFilters.LastOrDefault();
				}
			});
		}
		
		/// <summary>
		/// Steps the highlight by changeStep, skipping disabled and hidden items. Example: items A,
		/// B (disabled), C (hidden), D, with A highlighted and step +1: index 1 is skipped as
		/// disabled, index 2 as hidden, and D at index 3 is highlighted. Stepping past either end
		/// makes ElementAtOrDefault return null, which ends the loop and leaves the highlight
		/// unchanged.
		/// </summary>
		private void ChangeSelectionOnDropDown(int changeStep)
		{
			int highlightedIndex = this.FilterMenuItems.IndexOf(this.HighlightedMenuItem);

			ChipsComboBoxFilterMenuItem newHighlightedMenuItem = null;

			// With nothing highlighted, Up takes the last usable item and Down takes the first.
			if (this.HighlightedMenuItem == null)
			{
				newHighlightedMenuItem = changeStep < 0
					? this.FilterMenuItems.LastOrDefault(i => i.IsEnabled && i.IsVisible)
					: this.FilterMenuItems.FirstOrDefault(i => i.IsEnabled && i.IsVisible);
			}
			else
			{
				var isNewMenuItemFound = false;

				while (!isNewMenuItemFound)
				{
					highlightedIndex += changeStep;
					
					newHighlightedMenuItem = this.FilterMenuItems.ElementAtOrDefault(highlightedIndex);

					if (newHighlightedMenuItem != null && !newHighlightedMenuItem.IsEnabled)
					{
						continue;
					}

					if (newHighlightedMenuItem?.IsVisible != false)
					{
						isNewMenuItemFound = true;
					}
				}
			}

			if (newHighlightedMenuItem != null)
			{
				this.HighlightedMenuItem = newHighlightedMenuItem;
			}
		}

		/// <summary>
		/// Edit mode and the drop-down open and close together.
		/// </summary>
		private void ChangeEditingState(bool isInEditMode)
		{
			this.IsInEditMode = isInEditMode;
			this.IsDropDownOpened = isInEditMode;
		}

		/// <summary>
		/// Runs the mutation first, so the enabled-state recalculation sees the updated chips.
		/// </summary>
		private void UpdateSelectedItemsCollection(Action updateCollectionAction)
		{
			updateCollectionAction.Invoke();
			this.RecalculateMenuItemsEnabledState();
		}

		/// <summary>
		/// Adds the menu item's chips that are not already present by filter model, then closes the
		/// drop-down and clears the highlight.
		/// </summary>
		private void HandleMenuItemSelection(ChipsComboBoxFilterMenuItem menuItem)
		{
			if (menuItem == null)
			{
				return;
			}

			this.ClearSelectedFiltersBeforChangingIfNeeded(menuItem);

			foreach (var item in menuItem.FilterItems)
			{
				if (!item.ExistsInTheFiltersList(this.selectedFilters.Select(i => i.FilterModel)))
				{
					this.selectedFilters.Add(item);
				}
			}

			this.IsDropDownOpened = false;
			this.HighlightedMenuItem = null;
		}

		private void ClearSelectedFiltersBeforChangingIfNeeded(ChipsComboBoxFilterMenuItem menuItem)
		{
			// A null menu item skips the first test, so only an exclusive chip already selected
			// causes the clear.
			if ((menuItem?.FilterItems?.Any(i => i.FilterModel.IsExclusive) ?? false)
				|| this.selectedFilters.Any(i => i.FilterModel.IsExclusive))
			{
				this.RemoveSelectedFilters();
			}
		}

		/// <summary>
		/// Commits the editor text and, on Enter, either selects the highlighted menu item or runs
		/// the search.
		/// </summary>
		private void CreateFilterFromEditor(bool isAppliedByEnterClick)
		{
			var editorText = this.NewFilterItem.FilterItemCaption?.Trim();

			// Without custom items the empty string skips chip creation, but the Enter handling
			// below still runs.
			var filtersToUse = this.AllowCustomFilterItems ? editorText : string.Empty;

			// Captured before any change, so the choice made on Enter reflects the state at the
			// moment the key was pressed.
			var isFilterFromMenuItemSelected = this.highlightedMenuItem != null && this.IsDropDownOpened;

			// Example: the editor holds " abc "; the trimmed "abc" matches no chip, so a chip is
			// built from the untrimmed caption, or replaced by the chip of an exclusive menu item
			// that represents it.
			if (!string.IsNullOrWhiteSpace(filtersToUse) && !this.selectedFilters.Any(i => i.HasFilter(filtersToUse)))
			{
				this.ClearSelectedFiltersBeforChangingIfNeeded(null);

				var filterItemFromEditor = new ChipsComboBoxFilterItem(NewFilterItem.FilterItemCaption);

				ChipsComboBoxFilterItem appropriateFilterFromMenuItem = GetFilterRepresentedInExclusiveMenuItem(filterItemFromEditor.FilterModel);

				if (appropriateFilterFromMenuItem != null)
				{
					filterItemFromEditor = appropriateFilterFromMenuItem;
				}

				this.selectedFilters.Add(filterItemFromEditor);
			}

			this.NewFilterItem.FilterItemCaption = string.Empty;

			if (isAppliedByEnterClick)
			{
				if (isFilterFromMenuItemSelected)
				{
					this.HandleMenuItemSelection(this.highlightedMenuItem);
				}
				else if (string.IsNullOrEmpty(editorText))
				{
					this.PerformSearchCommand?.Execute(null);
				}
			}
		}

		private void RecalculateMenuItemsEnabledState()
		{
			// Skipped while FilterMenuItems is null.
			this.FilterMenuItems?.ForEach(i => i.RecalculateEnabledState(this.selectedFilters));
		}

		/// <summary>
		/// Returns the first chip of the first exclusive menu item that represents the filter, or
		/// null if none does.
		/// </summary>
		private ChipsComboBoxFilterItem GetFilterRepresentedInExclusiveMenuItem(ValuesFilter filterItem)
		{
			var menuItem = this.ExclusiveFiltersMenuItems?.FirstOrDefault(i => i.RepresentsFiter(filterItem));

			if (menuItem == null)
			{
				return null;
			}

			// First throws if the matching menu item has no chips.
			return menuItem.FilterItems.First();
		}

		/// <summary>
		/// Same lookup as above, but over all menu items.
		/// </summary>
		private ChipsComboBoxFilterItem GetFilterRepresentedInMenuItem(ValuesFilter filterItem)
		{
			var menuItem = this.FilterMenuItems?.FirstOrDefault(i => i.RepresentsFiter(filterItem));

			if (menuItem == null)
			{
				return null;
			}

			return menuItem.FilterItems.First();
		}

		public bool IsInEditMode
		{
			get => this.isInEditMode; 
			set => this.RaiseAndSetIfChanged(ref this.isInEditMode, value);
		}

		public bool IsDropDownOpened
		{
			get => this.isDropDownOpened;
			set => this.RaiseAndSetIfChanged(ref this.isDropDownOpened, value);
		}

		public bool HasSelectedFilters
		{
			get => this.hasSelectedFilters;
			set => this.RaiseAndSetIfChanged(ref this.hasSelectedFilters, value);
		}

		public IReactiveCommand<object> ClearSelectionCommand { get; set; }

		public IReactiveCommand<object> RemoveFilterItemCommand { get; set; }

		public IReactiveCommand<object> ApplyValueCommand { get; set; }

		public IReactiveCommand<object> GoToEditModeCommand { get; set; }

		public IReactiveCommand<object> ClearNewItemCommand { get; set; }

		public IReactiveCommand<object> LeaveEditModeCommand { get; set; }

		public IReactiveCommand<object> SelectPreviousElementInDropDown { get; set; }

		public IReactiveCommand<object> SelectNextElementInDropDownOrOpenDropDown { get; set; }

		public IReactiveCommand<object> MenuItemMouseClickCommand { get; set; }

		public IReactiveCommand<object> HighlightMenuItemCommand { get; set; }

		public IReactiveCommand<object> RemoveLastFilterItemCommand { get; set; }

		/// <summary>
		/// Not created here; it is only invoked when Enter is pressed with an empty editor and no
		/// highlighted item, and a null value is tolerated.
		/// </summary>
		public IReactiveCommand<object> PerformSearchCommand { get; set; }

		public ChipsComboBoxFilterMenuItem HighlightedMenuItem 
		{
			get => this.highlightedMenuItem;
			set => this.RaiseAndSetIfChanged(ref this.highlightedMenuItem, value);
		}

		public List<ChipsComboBoxFilterMenuItem> FilterMenuItems
		{
			get => this.filterMenuItems;
			set => this.RaiseAndSetIfChanged(ref this.filterMenuItems, value);
		}

		public List<ChipsComboBoxFilterMenuItem> ExclusiveFiltersMenuItems
		{
			get => this.exclusiveFiltersMenuItems;
			set => this.RaiseAndSetIfChanged(ref this.exclusiveFiltersMenuItems, value);
		}

		/// <summary>
		/// Bound list showing the selected chips followed by the editor item; null until Initialize
		/// runs.
		/// </summary>
		public CompositeCollection FilterItems { get; private set; }
	}
}
