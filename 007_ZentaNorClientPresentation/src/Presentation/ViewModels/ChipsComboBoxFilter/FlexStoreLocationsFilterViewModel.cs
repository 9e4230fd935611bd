/*
 * Provides a chips combo box filter over flex store locations that works in one of two modes.
 * Until BuildMenuItems receives a non-empty location list it stays in text mode, where GetFilters
 * and SetFilters exchange a single free-text value; once menu items are built it switches to list
 * mode and defers to the base class. Typing into the new filter item narrows the built menu items
 * by a case-insensitive substring match on their header and opens the dropdown. That narrowing is
 * set up in Initialize, so it must run before typing filters anything.
 */
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Models.V2;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ReactiveUI;
using System;

namespace ZentaNor.Client.Presentation.ViewModels.ChipsComboBoxFilter
{
    public class FlexStoreLocationsFilterViewModel : BaseChipsComboBoxFilterViewModel
    {
        private List<ChipsComboBoxFilterMenuItem> flexStoreLocationMenuItems;
        private bool isInTextMode;
        private string textFilterValue;

        public FlexStoreLocationsFilterViewModel(IExceptionLogger logger) 
            : base(logger)
        {
            // Custom entries are turned off, so in list mode selections come from the built
            // location items.
            AllowCustomFilterItems = false;
            // Text mode is the starting state; only BuildMenuItems with a non-empty list leaves
            // it.
            isInTextMode = true;
        }

        public override void Initialize()
        {
            base.Initialize();
            NewFilterItem.WhenAnyValue(i => i.FilterItemCaption)
                                   .SubscribeUISafe(value =>
                                   {
                                       if (string.IsNullOrWhiteSpace(value))
                                       {
                                           // An empty or whitespace caption restores the full
                                           // list, which is still null if BuildMenuItems has not
                                           // run yet.
                                           FilterMenuItems = flexStoreLocationMenuItems;
                                       }
                                       else
                                       {
                                           IsDropDownOpened = true;
                                           // For example, typing "nor" keeps a header like "Oslo
                                           // Nord - 12". The null-conditional leaves the menu null
                                           // when no items have been built.
                                           FilterMenuItems = flexStoreLocationMenuItems?
                                                                        .Where(i => i.MenuItemHeader.ToLower().Contains(value.ToLower()))
                                                                        .ToList();
                                       }
                                   }, ExceptionLogger)
                                   .DisposeWith(this);
        }

        public void BuildMenuItems(List<FlexStoreLocationInfo> flexStoreLocations)
        {
            // A null or empty list changes nothing, so the view model keeps its current mode and
            // menu.
            if (flexStoreLocations != null && flexStoreLocations.Any())
            {
                flexStoreLocationMenuItems = new List<ChipsComboBoxFilterMenuItem>();
                if (flexStoreLocations != null && flexStoreLocations.Any())
                {
                    foreach (var flexStoreLocation in flexStoreLocations)
                    {
                        // Header example: name "Main" and id "7" give "Main - 7", and a blank name
                        // gives just "7". The header also serves as the item value, while the
                        // location id is its filter value.
                        string flexStoreLocationMenuItemHeaderValue =
                            !string.IsNullOrWhiteSpace(flexStoreLocation.LocationName) ?
                                flexStoreLocation.LocationName + " - " + flexStoreLocation.LocationId :
                                $"{flexStoreLocation.LocationId}";
                        flexStoreLocationMenuItems.Add(CreateFilterMenuItem(flexStoreLocationMenuItemHeaderValue,
                            FilterMenuItemType.ValuesFilterMenuItem, flexStoreLocationMenuItemHeaderValue, 
                            false, false, new List<string> {flexStoreLocation.LocationId}));
                    }
                }
                FilterMenuItems = flexStoreLocationMenuItems;
                // Switching to list mode routes GetFilters and SetFilters to the base class from
                // now on.
                IsInTextMode = false;
            }
        }

        public override List<ValuesFilter> GetFilters()
        {
            if (IsInTextMode)
                return GetFiltersInTextMode();
            else
                return base.GetFilters();
        }

        public override void SetFilters(List<ValuesFilter> filters)
        {
            // Only the first value of the first filter is kept. An empty list yields null, and a
            // null list throws.
            if (IsInTextMode)
                TextFilterValue = filters.FirstOrDefault()?.FilterValues?.FirstOrDefault();
            else
                base.SetFilters(filters);
        }

        public override void ClearSelection()
        {
            // The text value is reset in both modes, so a later switch to text mode does not
            // revive an old value.
            TextFilterValue = string.Empty;
            base.ClearSelection();
        }

        private List<ValuesFilter> GetFiltersInTextMode()
        {
            var filters = new List<ValuesFilter>();
            // A blank or whitespace-only value produces an empty list rather than a filter with an
            // empty value.
            if (!string.IsNullOrWhiteSpace(TextFilterValue))
            {
                filters.Add(new ValuesFilter
                {
                    FilterValues = new List<string> { TextFilterValue },
                    IsExclusive = true
                });
            }
            return filters;
        }

        public bool IsInTextMode
        {
            get => isInTextMode;
            set => this.RaiseAndSetIfChanged(ref isInTextMode, value);
        }

        public string TextFilterValue
        {
            get => textFilterValue;
            set => this.RaiseAndSetIfChanged(ref textFilterValue, value);
        }
    }
}
