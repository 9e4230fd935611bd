/*
 * Chooses a container style per item: FailedItemViewModel instances get IndividualItemStyle, and
 * every other item, null included, gets GroupItemStyle.
 */
using System.Windows;
using System.Windows.Controls;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.ViewModels.DocumentImport;

namespace ZentaNor.Client.Presentation.Views.DocumentImport
{
    public class FailedItemContainerStyleSelector : StyleSelector
    {
        public Style GroupItemStyle { get; set; }
        public Style IndividualItemStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is FailedItemViewModel)
            {
                return IndividualItemStyle;
            }
            // If the chosen style property was never set, null is returned and WPF uses the
            // container's default style.
            return GroupItemStyle;
        }
    }
}
