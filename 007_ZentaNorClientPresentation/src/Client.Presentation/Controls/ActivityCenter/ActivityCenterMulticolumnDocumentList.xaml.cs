/*
 * Lays out a row of document lists, one per grid column, and shows only as many columns as fit the
 * control's width. MaxColumnsNumber decides how many columns and lists exist. VisibleColumnsCount
 * is width divided by MinimalColumnWidth, capped by that maximum. Visible columns share the width
 * equally through star sizing, while the rest stay in the grid at zero pixels. A maximum change
 * rebuilds the columns, then recounts, then resizes; a size change only recounts, and the count's
 * own change callback resyncs columns and widths. Each list binds its items to the entry of
 * ColumnsDocumentsSources at its column index.
 */
using ZentaNor.Client.Presentation.ViewModels.ActivityCenter;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ZentaNor.Client.Presentation.Controls.ActivityCenter
{
    public partial class ActivityCenterMulticolumnDocumentList : UserControl
    {
        /// <summary>
        /// Per-instance lock taken around every column rebuild, recount and resize step; the nested
        /// call from a maximum change into the count callback reenters it on the same thread, which
        /// a C# lock allows.
        /// </summary>
        private readonly object columnOperationsLocker = new object();

        /// <summary>
        /// Defaults to 0, so no columns or lists exist until a maximum is set.
        /// </summary>
        public static readonly DependencyProperty MaxColumnsNumberProperty = DependencyProperty.Register(nameof(MaxColumnsNumber), typeof(int), typeof(ActivityCenterMulticolumnDocumentList),
            new PropertyMetadata(0, MaxColumnsNumberHasChanged));

        /// <summary>
        /// Has no change callback, so changing it alone does not recount visible columns until the
        /// next size or maximum change.
        /// </summary>
        public static readonly DependencyProperty MinimalColumnWidthProperty = DependencyProperty.Register(nameof(MinimalColumnWidth), typeof(double), typeof(ActivityCenterMulticolumnDocumentList),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Its change callback keeps the column count at the maximum and reapplies the star and
        /// zero widths.
        /// </summary>
        public static readonly DependencyProperty VisibleColumnsCountProperty = DependencyProperty.Register(nameof(VisibleColumnsCount), typeof(int), typeof(ActivityCenterMulticolumnDocumentList),
            new PropertyMetadata(0, VisibleColumnsCountHasChanged));

        /// <summary>
        /// Column i shows ColumnsDocumentsSources[i].ItemsCollection through a binding made in
        /// AddColumns.
        /// </summary>
        public static readonly DependencyProperty ColumnsDocumentsSourcesProperty = DependencyProperty.Register(nameof(ColumnsDocumentsSources),
            typeof(ICollection<HomeColumnViewModel>), typeof(ActivityCenterMulticolumnDocumentList));

        public ActivityCenterMulticolumnDocumentList()
        {
            InitializeComponent();
        }

        private static void MaxColumnsNumberHasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ActivityCenterMulticolumnDocumentList;

            // Does nothing when d is not this control or ContentGrid is still null.
            var grid = control?.ContentGrid;
            if (grid != null && e.NewValue != e.OldValue)
            {
                lock (control.columnOperationsLocker)
                {
                    var maxNumberOfColumns = (int) e.NewValue;
                    // Columns are added or removed first so that the recount and the width pass
                    // work on the final set.
                    UpdateColumnsCount(grid, maxNumberOfColumns, control);
                    // May assign VisibleColumnsCount, which runs VisibleColumnsCountHasChanged
                    // inside this lock before the next line.
                    UpdateVisibleColumnsCount(control, control.ActualWidth);
                    // Reapplies widths with the possibly updated count, since the nested callback
                    // is skipped when the count did not change.
                    UpdateColumnsWidth(grid, control.VisibleColumnsCount);
                }
            }
        }

        public int MaxColumnsNumber
        {
            get => (int) GetValue(MaxColumnsNumberProperty);
            set => SetValue(MaxColumnsNumberProperty, value);
        }

        public double MinimalColumnWidth
        {
            get => (double) GetValue(MinimalColumnWidthProperty);
            set => SetValue(MinimalColumnWidthProperty, value);
        }

        private static void VisibleColumnsCountHasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ActivityCenterMulticolumnDocumentList;

            var grid = control?.ContentGrid;
            if (grid != null && e.NewValue != e.OldValue)
            {
                lock (control.columnOperationsLocker)
                {
                    var visibleColumns = (int) e.NewValue;
                    // Resyncs the column count in case the maximum changed without a rebuild
                    // reaching this grid.
                    UpdateColumnsCount(grid, control.MaxColumnsNumber, control);
                    UpdateColumnsWidth(grid, visibleColumns);
                }
            }
        }

        /// <summary>
        /// The first visibleColumns columns get 1* and the rest get 0 px; with 4 columns and 2
        /// visible, two columns split the width in halves and two are hidden. A count above the
        /// column total shows them all.
        /// </summary>
        private static void UpdateColumnsWidth(Grid grid, int visibleColumns)
        {
            for (var i = 0; i < grid.ColumnDefinitions.Count; i++)
            {
                var columnDefinition = grid.ColumnDefinitions[i];
                var width = i < visibleColumns ? new GridLength(1.0, GridUnitType.Star) : new GridLength(0, GridUnitType.Pixel);
                columnDefinition.Width = width;
            }
        }

        /// <summary>
        /// Adds or removes columns at the end until the grid has columnsCount of them; an equal
        /// count leaves the grid unchanged.
        /// </summary>
        private static void UpdateColumnsCount(Grid grid, int columnsCount, ActivityCenterMulticolumnDocumentList @this)
        {
            if (grid.ColumnDefinitions.Count > columnsCount)
            {
                RemoveColumns(grid, grid.ColumnDefinitions.Count - columnsCount);
            }
            else if (grid.ColumnDefinitions.Count < columnsCount)
            {
                AddColumns(grid, columnsCount - grid.ColumnDefinitions.Count, @this);
            }
        }

        /// <summary>
        /// Each new column starts at 0 px and stays hidden until UpdateColumnsWidth runs. It gets a
        /// ListBox named from the pattern and its index, styled from the control's resources, and
        /// placed in that column.
        /// </summary>
        private static void AddColumns(Grid grid, int numberOfColumnsToAdd, ActivityCenterMulticolumnDocumentList @this)
        {
            for (var i = 0; i < numberOfColumnsToAdd; i++)
            {
                var newColumn = new ColumnDefinition
                {
                    Width = new GridLength(0, GridUnitType.Pixel)
                };
                grid.ColumnDefinitions.Add(newColumn);

                // The column was just appended, so this is the last index, which the list's name,
                // binding and Grid.Column all use.
                var columnIndex = grid.ColumnDefinitions.IndexOf(newColumn);

                // Looked up in the control's own resource dictionary; the as cast leaves the style
                // null if the entry is missing or not a Style.
                var columnStyle = @this.Resources["ColumnDocumentsListStyle"] as Style;
                var listBox = new ListBox()
                {
                    Name = string.Format(COLUMN_DOCUMENT_LIST_NAME_PATTERN, columnIndex),
                    Style = columnStyle
                };
                // The binding's source is the control itself, so setting ColumnsDocumentsSources
                // later also updates every list's items.
                var itemsSourceBinding = new Binding()
                {
                    Source = @this,
                    Path = new PropertyPath($"ColumnsDocumentsSources[{columnIndex}].ItemsCollection"),
                    Mode = BindingMode.OneWay,
                };
                listBox.SetBinding(ListBox.ItemsSourceProperty, itemsSourceBinding);

                // Sends wheel scrolling past the list (see OnPreviewMouseWheel).
                listBox.PreviewMouseWheel += OnPreviewMouseWheel;

                listBox.SetValue(Grid.ColumnProperty, columnIndex);
                grid.Children.Add(listBox);
            }
        }

        /// <summary>
        /// Marks the preview as handled so the list's own scrolling does not consume it, then
        /// raises a fresh MouseWheel event on the list's parent so that it bubbles up from there.
        /// Events already handled are left alone.
        /// </summary>
        private static void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent,
                    Source = sender
                };
                (((Control)sender).Parent as UIElement)?.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// Used by both AddColumns and RemoveColumns, so a column's list can be found again by its
        /// index.
        /// </summary>
        private static string COLUMN_DOCUMENT_LIST_NAME_PATTERN = "ColumnDocumentList{0}";

        /// <summary>
        /// Removes columns from the highest index down, taking out the list named for each index
        /// before its column definition. A request larger than the column count is clamped to
        /// remove them all.
        /// </summary>
        private static void RemoveColumns(Grid grid, int numberOfColumnsToRemove)
        {
            var columsCount = grid.ColumnDefinitions.Count;
            if (columsCount < numberOfColumnsToRemove)
                numberOfColumnsToRemove = columsCount;

            // With 5 columns and 2 to remove, i runs 4 then 3.
            for (var i = columsCount - 1; i >= columsCount - numberOfColumnsToRemove; i--)
            {
                var listName = string.Format(COLUMN_DOCUMENT_LIST_NAME_PATTERN, i);
                var documentList = grid.Children.OfType<FrameworkElement>().FirstOrDefault(element => element.Name.Equals(listName));
                if (documentList != null)
                {
                    grid.Children.Remove(documentList);
                }
                grid.ColumnDefinitions.RemoveAt(i);
            }
        }

        public int VisibleColumnsCount
        {
            get => (int) GetValue(VisibleColumnsCountProperty);
            set => SetValue(VisibleColumnsCountProperty, value);
        }

        public ICollection<HomeColumnViewModel> ColumnsDocumentsSources
        {
            get => (ICollection<HomeColumnViewModel>)GetValue(ColumnsDocumentsSourcesProperty);
            set => SetValue(ColumnsDocumentsSourcesProperty, value);
        }

        /// <summary>
        /// Home and End scroll the sending ScrollViewer to its top or bottom; other keys and other
        /// senders are ignored.
        /// </summary>
        private void ScrollViewerKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.End || e.Key == Key.Home)
            {
                var scrollViewer = sender as ScrollViewer;
                if (scrollViewer != null)
                {
                    if (e.Key == Key.End)
                    {
                        scrollViewer.ScrollToEnd();
                    }
                    else
                    {
                        scrollViewer.ScrollToHome();
                    }
                }
            }
        }

        private void ActivityCenterMulticolumnDocumentList_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Recounts from the new width under the same lock as the property callbacks.
            lock (columnOperationsLocker)
            {
                UpdateVisibleColumnsCount(this, e.NewSize.Width);
            }
        }

        /// <summary>
        /// Computes how many columns fit and assigns the result only when it differs from the
        /// current count. The result can be 0 when MaxColumnsNumber is 0.
        /// </summary>
        private static void UpdateVisibleColumnsCount(ActivityCenterMulticolumnDocumentList @this, double width)
        {
            // Truncates toward zero: a width of 900 with a minimum of 250 gives 3.6, which becomes
            // 3.
            var newVisibleColumnsCount = (int) (width / @this.MinimalColumnWidth);
            // Capping at the maximum is checked first, so a maximum of 2 turns the 3 into 2; only
            // results of 0 or less are raised to 1, for example a width of 200 against 250.
            if (newVisibleColumnsCount > @this.MaxColumnsNumber)
            {
                newVisibleColumnsCount = @this.MaxColumnsNumber;
            }
            else if (newVisibleColumnsCount <= 0)
            {
                newVisibleColumnsCount = 1;
            }

            if (newVisibleColumnsCount != @this.VisibleColumnsCount)
            {
                @this.VisibleColumnsCount = newVisibleColumnsCount;
            }
        }
    }
}
