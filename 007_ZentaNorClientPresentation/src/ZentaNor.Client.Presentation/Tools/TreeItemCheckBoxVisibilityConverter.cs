/*
 * Multi-binding converter that shows or collapses a tree node's checkbox based on the node's view
 * model type and a list of storage item types passed in values[1]. Supported node kinds show the
 * checkbox unless their item type is in a non-empty list, and every other node type hides it.
 * Conversion back is not supported.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ZentaNor.Client.Presentation.Tools
{
    public class TreeItemCheckBoxVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return IsCheckboxVisible(values) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Indexes values[0] and values[1] directly, so fewer than two values throws.
        /// </summary>
        public bool IsCheckboxVisible(object[] values)
        {
            var vm = values[0];
            // A second value that is not an IList of StorageItemType becomes null here.
            var visibleItemTypes = values[1] as IList<StorageItemType>;
            // All three supported branches apply the same rule, each casting to ItemViewModel to
            // read Model.ItemType. Example: a CabinetItemViewModel whose type is in the list is
            // hidden, and with an empty list it is shown.
            switch (vm)
            {
                case CabinetWithWorkspacesItemViewModel _:
                case NdWorkspaceItemViewModel _:
                    return visibleItemTypes.NullCheck(l => l.Any())
                        ? !visibleItemTypes.Contains(((ItemViewModel)vm).Model.ItemType)
                        : true;

                case RepositoryItemViewModel _:
                case CabinetItemViewModel _:
                    return !visibleItemTypes.NullCheck(l => l.Any())
                           || !visibleItemTypes.Contains(((ItemViewModel)vm).Model.ItemType);
                case NdQueryItemViewModel _:
                    return !visibleItemTypes.NullCheck(l => l.Any())
                           || !visibleItemTypes.Contains(((ItemViewModel)vm).Model.ItemType);
                default:
                    // Any other node type never gets a checkbox.
                    return false;

            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
