/*
 * Loads the preview panel's layout. When its mouse handler fires, it runs the preview view model's
 * open-document command, and it does nothing unless the DataContext is an
 * OutlookRepositoryBrowserViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZentaNor.Client.Presentation.ViewModels;

namespace ZentaNor.Client.Presentation.Views.OutlookPanels
{
    /// <summary>
    /// Interaction logic for DocumentPreviewPanel.xaml
    /// </summary>
    public partial class DocumentPreviewPanel : UserControl
    {
        public DocumentPreviewPanel()
        {
            InitializeComponent();
        }

        private void OpenDocument(object sender, MouseButtonEventArgs e)
        {
            var viewModel = this.DataContext as OutlookRepositoryBrowserViewModel;
            if (viewModel == null) return;

            ((ICommand)viewModel.NdDocumentPreviewPanelViewModel.OpenDocumentCommand).Execute(null);
        }
    }
}
