/*
 * Represents one menu entry that groups filter items under a header. It can disable itself when
 * all of its items are already among a given set of filters. RepresentsFiter runs the same check
 * against a single filter.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ChipsComboBoxFilter;

public class ChipsComboBoxFilterMenuItem : ViewModelReactiveObject
{
    private bool isEnabled;
    private bool isVisible;

    public ChipsComboBoxFilterMenuItem(string header,
        FilterMenuItemType filterMenuItemType)
    {
        // Separators start disabled and every other type starts enabled, and all entries start
        // visible.
        IsEnabled = filterMenuItemType != FilterMenuItemType.SeparatorMenuItem;
        MenuItemHeader = header;
        FilterMenuItemType = filterMenuItemType;
        FilterItems = new List<ChipsComboBoxFilterItem>();
        IsVisible = true;
    }

    public string MenuItemHeader { get; set; }
    public List<ChipsComboBoxFilterItem> FilterItems { get; }
    public FilterMenuItemType FilterMenuItemType { get; }

    public bool IsEnabled
    {
        get => isEnabled;
        set => this.RaiseAndSetIfChanged(ref isEnabled, value);
    }

    public bool IsVisible
    {
        get => isVisible;
        set => this.RaiseAndSetIfChanged(ref isVisible, value);
    }

    /// <summary>
    /// The entry becomes disabled as soon as every one of its items is found among the given items'
    /// models, and enabled otherwise.
    /// </summary>
    public void RecalculateEnabledState(IEnumerable<ChipsComboBoxFilterItem> filterItems)
    {
        IsEnabled = !CheckAllFilterItemsExistsInTheFiltersList(filterItems.Select(j => j.FilterModel));
    }

    public bool RepresentsFiter(ValuesFilter filter)
    {
        return CheckAllFilterItemsExistsInTheFiltersList(new List<ValuesFilter> { filter });
    }

    /// <summary>
    /// All returns true on an empty FilterItems, so an entry without items counts as present in any
    /// list, and RecalculateEnabledState then disables it.
    /// </summary>
    private bool CheckAllFilterItemsExistsInTheFiltersList(IEnumerable<ValuesFilter> filters)
    {
        return FilterItems.All(i => i.ExistsInTheFiltersList(filters));
    }
}
