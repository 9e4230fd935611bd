/*
 * WPF multi-binding converter that reports whether an item view model is in a collection of
 * checked items. Items are matched by Id through AreIdsEqual, not by reference, and conversion
 * works one way only.
 */
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace ZentaNor.Client.Presentation.Tools
{
    public class CheckedItemsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count() == 2)
            {
                var vm = values[0] as ItemViewModel;
                var col = values[1] as ObservableCollection<ItemViewModel>;
                if (vm != null && col != null)
                {
                    return col.Any(i => i.Id.AreIdsEqual(vm.Id));
                }
            }
            // Reached when there are not exactly two values, or when either is null or of the
            // wrong type, so the binding gets an exception rather than false.
            throw new ArgumentException("values");
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
