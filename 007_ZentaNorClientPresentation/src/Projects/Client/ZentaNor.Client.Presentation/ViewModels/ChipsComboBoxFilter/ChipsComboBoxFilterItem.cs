/*
 * Presents one ValuesFilter as a bindable chip. The private constructor creates a fresh
 * ValuesFilter with the exclude and exclusive flags, and each public constructor then adds a
 * caption and values to it. The two query methods compare this chip's values with other filters,
 * ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ChipsComboBoxFilter;

public class ChipsComboBoxFilterItem : ViewModelReactiveObject
{
    private string filterItemCaption;
    private ValuesFilter filterModel;
    private bool isInEditMode;

        /// <summary>
        /// Every public constructor chains here, so FilterModel is already assigned before any of
        /// them add values.
        /// </summary>
        private ChipsComboBoxFilterItem(bool isInEditMode,
        bool isExcludeFilter,
        bool isExclusive)
    {
        IsInEditMode = isInEditMode;
        FilterModel = new ValuesFilter
        {
            IsExcludeFilter = isExcludeFilter,
            IsExclusive = isExclusive
        };
    }

    /// <summary>
    /// Starts in edit mode and adds neither a caption nor any values.
    /// </summary>
    public ChipsComboBoxFilterItem() : this(isInEditMode: true, isExcludeFilter: false, isExclusive: false) { }
    /// <summary>
    /// The single value serves as both the caption and the only filter value, and both flags are
    /// false.
    /// </summary>
    public ChipsComboBoxFilterItem(string filterValue) : this(isInEditMode: false, isExcludeFilter: false, isExclusive: false)
    {
        FilterItemCaption = filterValue;
        FilterModel.FilterValues.Add(filterValue);
    }

    public ChipsComboBoxFilterItem(string caption,
        bool isExcludeFilter,
        bool isExclusive,
        List<string> filterValues) : this(false, isExcludeFilter, isExclusive)
    {
        FilterItemCaption = caption;
        FilterModel.FilterValues.AddRange(filterValues);
    }

    public bool IsInEditMode
    {
        get => isInEditMode;
        set => this.RaiseAndSetIfChanged(ref isInEditMode, value);
    }

    public string FilterItemCaption
    {
        get => filterItemCaption;
        set => this.RaiseAndSetIfChanged(ref filterItemCaption, value);
    }

    public ValuesFilter FilterModel
    {
        get => filterModel;
        set => this.RaiseAndSetIfChanged(ref filterModel, value);
    }

    /// <summary>
    /// A match needs an equal IsExcludeFilter and value lists of the same length in the same order,
    /// ignoring case; IsExclusive is not compared, so ["doc","docx"] does not match ["docx","doc"].
    /// </summary>
    public bool ExistsInTheFiltersList(IEnumerable<ValuesFilter> filterItems)
    {
        return filterItems.Any(i =>
            i.IsExcludeFilter == FilterModel.IsExcludeFilter &&
            FilterModel.FilterValues.SequenceEqual(i.FilterValues, StringComparer.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Returns false when the value list is empty.
    /// </summary>
    public bool HasFilter(string filter)
    {
        return FilterModel.FilterValues.Any(i => string.Equals(i,
            filter,
            StringComparison.OrdinalIgnoreCase));
    }
}
