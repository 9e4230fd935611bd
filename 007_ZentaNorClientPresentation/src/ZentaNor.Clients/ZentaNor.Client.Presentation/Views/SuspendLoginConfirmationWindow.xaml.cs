/*
 * Code-behind for a plain WPF window whose constructor only loads its XAML-defined layout and adds
 * no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SuspendLoginConfirmationWindow.xaml
    /// </summary>
    public partial class SuspendLoginConfirmationWindow : Window
    {
        public SuspendLoginConfirmationWindow()
        {
            InitializeComponent();
        }
    }
}
