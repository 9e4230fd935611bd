/*
 * Code-behind for the save Outlook message window; it only loads its XAML-defined content.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SaveOutlookMessageWindow.xaml
    /// </summary>
    public partial class SaveOutlookMessageWindow : Window
    {
        public SaveOutlookMessageWindow()
        {
            InitializeComponent();
        }
    }
}
