/*
 * Code-behind for a user control that only loads its XAML-defined content and holds no state or
 * logic of its own.
 */
using System.Windows.Controls;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for LocationsManagementControl.xaml
    /// </summary>
    public partial class LocationsManagementControl : UserControl
    {
        

        public LocationsManagementControl()
        {
            InitializeComponent();
        }
    }
}
