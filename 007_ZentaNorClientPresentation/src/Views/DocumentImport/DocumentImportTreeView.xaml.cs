/*
 * A user control whose only code-side setting is CanShowDeleteButton, a bindable bool that
 * defaults to false until a parent sets or binds it; the constructor just loads the XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Views.DocumentImport
{
    /// <summary>
    /// Interaction logic for DocumentImportTreeView.xaml
    /// </summary>
    public partial class DocumentImportTreeView : UserControl
    {
        public static readonly DependencyProperty CanShowDeleteButtonProperty =
          DependencyProperty.Register(
            "CanShowDeleteButton",
            typeof(bool),
            typeof(DocumentImportTreeView),
            new PropertyMetadata(false));

        public bool CanShowDeleteButton
        {
            get => (bool)GetValue(CanShowDeleteButtonProperty);
            set => SetValue(CanShowDeleteButtonProperty, value);
        }

        public DocumentImportTreeView()
        {
            InitializeComponent();
        }
    }
}
