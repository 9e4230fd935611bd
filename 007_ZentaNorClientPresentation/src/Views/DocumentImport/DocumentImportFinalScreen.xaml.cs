/*
 * A user control for the last step of a document import that takes all its actions and its online
 * state from outside through dependency properties, so a parent view or view model can bind them
 * in. The four command properties default to null, and IsOnlineMode defaults to true until
 * something binds or sets it. The constructor only loads the XAML content, and the code-behind
 * keeps no state beyond these property values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZentaNor.Client.Presentation.Views.DocumentImport
{
    /// <summary>
    /// Interaction logic for DocumentImportFinalScreen.xaml
    /// </summary>
    public partial class DocumentImportFinalScreen : UserControl
    {
        /// <summary>
        /// The registered name string must stay equal to the CLR property name below, or XAML
        /// bindings by that name will not resolve it.
        /// </summary>
        public static readonly DependencyProperty FinishImportSessionCommandProperty = DependencyProperty.Register("FinishImportSessionCommand", typeof(ICommand), typeof(DocumentImportFinalScreen), new PropertyMetadata(null));

        public static readonly DependencyProperty ViewResultDetailsCommandProperty = DependencyProperty.Register("ViewResultDetailsCommand", typeof(ICommand), typeof(DocumentImportFinalScreen), new PropertyMetadata(null));

        public static readonly DependencyProperty ViewImportSessionLogsCommandProperty = DependencyProperty.Register("ViewImportSessionLogsCommand", typeof(ICommand), typeof(DocumentImportFinalScreen), new PropertyMetadata(null));

        public static readonly DependencyProperty SwichBackFromFinishScreenCommandProperty = DependencyProperty.Register("SwichBackFromFinishScreenCommand", typeof(ICommand), typeof(DocumentImportFinalScreen), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so the control reads as online when no binding sets it.
        /// </summary>
        public static readonly DependencyProperty IsOnlineModeProperty = DependencyProperty.Register("IsOnlineMode", typeof(bool), typeof(DocumentImportFinalScreen), new PropertyMetadata(true));

        public DocumentImportFinalScreen()
        {
            InitializeComponent();
        }

        public ICommand FinishImportSessionCommand
        {
            // Bindings and XAML call GetValue and SetValue directly and skip this wrapper, so
            // logic added to these accessors would not run for them.
            get => (ICommand)GetValue(FinishImportSessionCommandProperty);
            set => SetValue(FinishImportSessionCommandProperty, value);
        }

        public ICommand ViewResultDetailsCommand
        {
            get => (ICommand)GetValue(ViewResultDetailsCommandProperty);
            set => SetValue(ViewResultDetailsCommandProperty, value);
        }

        public ICommand ViewImportSessionLogsCommand
        {
            get => (ICommand)GetValue(ViewImportSessionLogsCommandProperty);
            set => SetValue(ViewImportSessionLogsCommandProperty, value);
        }

        public ICommand SwichBackFromFinishScreenCommand
        {
            get => (ICommand)GetValue(SwichBackFromFinishScreenCommandProperty);
            set => SetValue(SwichBackFromFinishScreenCommandProperty, value);
        }

        public bool IsOnlineMode
        {
            get => (bool)GetValue(IsOnlineModeProperty);
            set => SetValue(IsOnlineModeProperty, value);
        }
    }
}
