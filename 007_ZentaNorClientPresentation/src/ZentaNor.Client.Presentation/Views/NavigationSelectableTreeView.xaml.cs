/*
 * Tree view that marks double-clicks on its checkboxes as handled, so handlers that skip handled
 * events ignore them.
 */
namespace ZentaNor.Client.Presentation.Views
{
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class NavigationSelectableTreeView
    {
        public NavigationSelectableTreeView()
        {
            this.InitializeComponent();
        }

        private void CheckBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
