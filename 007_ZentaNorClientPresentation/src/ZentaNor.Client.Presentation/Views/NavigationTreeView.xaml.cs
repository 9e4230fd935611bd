/*
 * Tree view control that refreshes its folder tree items when loaded and accepts drag-and-drop of
 * data that OutlookDropToLocationInfo approves. Drag enter and drag over set the cursor effect to
 * Copy or None from that same check. A drop wraps the target item's data context and the dragged
 * data in an OutlookDropToLocationInfo and passes it to the bound DropToLocationCommand.
 * IsDropToNodesEnabled and TriggerDefaultButtonOnSecondEnter are only stored and read back here.
 */
using System.Windows;
using System.Windows.Input;
using ZentaNor.Client.Presentation.Infrastructure;
#pragma warning disable 1591

namespace ZentaNor.Client.Presentation.Views
{
    public partial class NavigationTreeView
    {
        #region Constructors

        public NavigationTreeView()
        {
            InitializeComponent();
            // Subscribed here so the item refresh runs on each Loaded, which can fire more than
            // once, not once at construction.
            Loaded += NavigationTreeView_Loaded;
        }

        #endregion Constructors

        #region Properties

        #region Dependency Properties

        /// <summary>
        /// Backing dependency property for <see cref="IsDropToNodesEnabled"/>
        /// </summary>
        public static readonly DependencyProperty IsDropToNodesEnabledProperty = DependencyProperty.Register(
            nameof(IsDropToNodesEnabled),
            typeof(bool),
            typeof(NavigationTreeView),
            new PropertyMetadata(default(bool)));

        /// <summary>
        /// Defaults to null, and with no command bound, drops are left unhandled.
        /// </summary>
        public static readonly DependencyProperty DropToLocationCommandProperty = DependencyProperty.Register(nameof(DropToLocationCommand), typeof(ICommand), typeof(NavigationTreeView),
#pragma warning disable CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)
            new PropertyMetadata(null));

        public static DependencyProperty TriggerDefaultButtonOnSecondEnterProperty = DependencyProperty.Register(nameof(TriggerDefaultButtonOnSecondEnter),
#pragma warning restore CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)
            typeof(bool), typeof(NavigationTreeView), new PropertyMetadata(false));

        #endregion

        public bool TriggerDefaultButtonOnSecondEnter
        {
            get => (bool)GetValue(TriggerDefaultButtonOnSecondEnterProperty);
            set => SetValue(TriggerDefaultButtonOnSecondEnterProperty, value);
        }

        /// <summary>
        /// Indicates whether user can drop items to collection nodes.
        /// </summary>
        public bool IsDropToNodesEnabled
        {
            get => (bool)GetValue(IsDropToNodesEnabledProperty);
            set => SetValue(IsDropToNodesEnabledProperty, value);
        }

        public ICommand DropToLocationCommand
        {
            get => (ICommand)GetValue(DropToLocationCommandProperty);
            set => SetValue(DropToLocationCommandProperty, value);
        }

        #endregion Properties

        #region Methods
        private FrameworkElement selectedFrameworkElement = null;

        private void NavigationTreeView_Loaded(object sender, RoutedEventArgs e)
        {
            FoldersTreeView.Items.Refresh();
        }

        /// <summary>
        /// Checks availability of dropping operation to a collection node
        /// </summary>
        private bool CheckDroppingIsAvailable(IDataObject dataObject)
        {
            return OutlookDropToLocationInfo.VerifieOutlookObjectCanBeDropped(dataObject);
        }

        private void FoldersTreeViewItemDragEnter(object sender, DragEventArgs e)
        {
            // Marking the event handled stops it from bubbling to ancestors, so their drag
            // handlers cannot replace this effect.
            e.Effects = CheckDroppingIsAvailable(e.Data) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private void FoldersTreeViewItemDragOver(object sender, DragEventArgs e)
        {
            // Repeated on every drag-over as the pointer moves across items, using the same check
            // as drag enter so the cursor stays consistent.
            e.Effects = CheckDroppingIsAvailable(e.Data) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private void FoldersTreeViewItemDrop(object sender, DragEventArgs e)
        {
            // Needs both a bound command and accepted data; otherwise the event stays unhandled
            // and bubbles on.
            if (DropToLocationCommand != null && CheckDroppingIsAvailable(e.Data))
            {
                // The sender is the tree item under the pointer, so its data context names the
                // target node; a null sender gives a null target.
                var dropInfo = new OutlookDropToLocationInfo(((FrameworkElement)sender)?.DataContext, e.Data);

                DropToLocationCommand.Execute(dropInfo);
                e.Handled = true;
            }
        }
        #endregion
    }
}
