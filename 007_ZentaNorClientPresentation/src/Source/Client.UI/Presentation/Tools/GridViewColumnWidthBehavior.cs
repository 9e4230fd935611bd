/*
 * Behavior that keeps a GridViewColumn from becoming narrower than MinWidth by reacting to the
 * column's property changes.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace ZentaNor.Client.Presentation.Tools
{
    public class GridViewColumnWidthBehavior : Behavior<GridViewColumn>
    {
        private const string WIDTH_PROPERTYNAME = "ActualWidth";

        public double MinWidth { get; set; }

        public GridViewColumn Column { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            Column = AssociatedObject;
            ((INotifyPropertyChanged)Column).PropertyChanged += ColumnWidthChanged;
        }

        private void ColumnWidthChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only ActualWidth changes are handled. With MinWidth 50, dragging the column to 30
            // sets Width back to 50. The default MinWidth of 0 sets no limit for non-negative
            // widths.
            if (e.PropertyName == WIDTH_PROPERTYNAME && Column.ActualWidth < MinWidth)
                Column.Width = MinWidth;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (Column != null)
                ((INotifyPropertyChanged)Column).PropertyChanged -= ColumnWidthChanged;
        }
    }
}
