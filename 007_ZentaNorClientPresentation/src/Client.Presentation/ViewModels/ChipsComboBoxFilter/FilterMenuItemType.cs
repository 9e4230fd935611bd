/*
 * Kinds of entries in a chips combo box filter menu, including a separator.
 */
namespace ZentaNor.Client.Presentation.ViewModels.ChipsComboBoxFilter
{
    public enum FilterMenuItemType
    {
        ExclusiveValuesFilterMenuItem,
        SeparatorMenuItem,
        ValuesFilterMenuItem
    }
}
