using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZentaNor.Client.Presentation.Tools
{
    /// <summary>
    /// Sorting of a list view's grid columns: the column the view is sorted by (an attached property), the sort applied to
    /// its items and the arrow shown in that column's header.
    /// </summary>
    public static class GridViewSort
    {
        private const string AscendingGlyph = " \u25B2";
        private const string DescendingGlyph = " \u25BC";

        public static readonly DependencyProperty SortColumnInfoProperty = DependencyProperty.RegisterAttached(
            "SortColumnInfo", typeof(GridViewSortСolumnInfo), typeof(GridViewSort), new PropertyMetadata(null));

        public static GridViewSortСolumnInfo GetSortColumnInfo(DependencyObject listView) => (GridViewSortСolumnInfo)listView.GetValue(SortColumnInfoProperty);

        public static void SetSortColumnInfo(DependencyObject listView, GridViewSortСolumnInfo value) => listView.SetValue(SortColumnInfoProperty, value);

        /// <summary>Sorts the list view's items by its sort column.</summary>
        public static void ApplySort(ListView listView)
        {
            var sortColumnInfo = GetSortColumnInfo(listView);
            if (sortColumnInfo?.PropertyName == null)
            {
                return;
            }

            listView.Items.SortDescriptions.Clear();
            listView.Items.SortDescriptions.Add(new SortDescription(sortColumnInfo.PropertyName, sortColumnInfo.SortDirection));
        }

        /// <summary>Shows the sort direction in the header of the sort column, and in no other header.</summary>
        public static void RedrawSortGlyph(ListView listView)
        {
            if (!(listView.View is GridView gridView))
            {
                return;
            }

            var sortColumnInfo = GetSortColumnInfo(listView);
            foreach (var column in gridView.Columns.Where(column => column.Header is string))
            {
                var header = ((string)column.Header).Replace(AscendingGlyph, string.Empty).Replace(DescendingGlyph, string.Empty);
                var isSortColumn = sortColumnInfo != null && (column.DisplayMemberBinding as Binding)?.Path.Path == sortColumnInfo.PropertyName;
                column.Header = isSortColumn
                    ? header + (sortColumnInfo.SortDirection == ListSortDirection.Ascending ? AscendingGlyph : DescendingGlyph)
                    : header;
            }
        }
    }
}
