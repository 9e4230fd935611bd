/*
 * A dialog window whose code-behind only loads its XAML-defined content in the constructor and
 * adds no behavior or properties of its own.
 */
using System.Windows;
using ZentaNor.Client.Presentation.Controls.FlatTree;
using ZentaNor.Client.Presentation.ViewModels.DocumentImport;

namespace ZentaNor.Client.Presentation.Views.DocumentImport
{
    /// <summary>
    /// Interaction logic for RootItemErrorsDialog.xaml
    /// </summary>
    public partial class RootItemErrorsDialog : Window
    {
        public RootItemErrorsDialog()
        {
            InitializeComponent();
        }
    }
}
