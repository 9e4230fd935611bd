/*
 * A user control for a list of queued import sessions whose items, actions and enablement flags
 * all arrive through dependency properties for a host to bind. ImportSessionItems accepts any
 * IEnumerable as the session list and is null until set. The four commands default to null,
 * CanCreateNewSession and IsOnlineMode default to true, CanClearCompletedSessions defaults to
 * false, and CanNotCreateNewSessionReason defaults to an empty string. The code-behind does not
 * link these values to one another, keeps no other state, and its constructor only loads the XAML
 * content.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZentaNor.Client.Presentation.Views.DocumentImport
{
    /// <summary>
    /// Interaction logic for DocumentImportQueuedSessionsScreen.xaml
    /// </summary>
    public partial class DocumentImportQueuedSessionsScreen : UserControl
    {
        /// <summary>
        /// Each registration names its property by string; that string must stay equal to the
        /// matching CLR property name for XAML and bindings to find it.
        /// </summary>
        public static readonly DependencyProperty CreateNewSessionCommandProperty =
          DependencyProperty.Register(
            "CreateNewSessionCommand",
            typeof(ICommand),
            typeof(DocumentImportQueuedSessionsScreen),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ClearCompletedSessionsCommandProperty =
          DependencyProperty.Register(
            "ClearCompletedSessionsCommand",
            typeof(ICommand),
            typeof(DocumentImportQueuedSessionsScreen),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ViewSessionResultCommandProperty =
          DependencyProperty.Register(
            "ViewSessionResultCommand",
            typeof(ICommand),
            typeof(DocumentImportQueuedSessionsScreen),
            new PropertyMetadata(null));

        public static readonly DependencyProperty DeleteOrCancelSessionCommandProperty =
          DependencyProperty.Register(
            "DeleteOrCancelSessionCommand",
            typeof(ICommand),
            typeof(DocumentImportQueuedSessionsScreen),
            new PropertyMetadata(null));

        /// <summary>
        /// Typed as the non-generic IEnumerable, so any collection type can be bound here without
        /// conversion; the null default means there are no items until a source is set.
        /// </summary>
        public static readonly DependencyProperty ImportSessionItemsProperty =
          DependencyProperty.Register(
            "ImportSessionItems",
            typeof(IEnumerable),
            typeof(DocumentImportQueuedSessionsScreen),
            new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so creating a session counts as allowed unless a binding turns it off.
        /// </summary>
        public static readonly DependencyProperty CanCreateNewSessionProperty =
          DependencyProperty.Register(
            "CanCreateNewSession",
            typeof(bool),
            typeof(DocumentImportQueuedSessionsScreen),
            new PropertyMetadata(true));

        public static readonly DependencyProperty IsOnlineModeProperty =
          DependencyProperty.Register(
            "IsOnlineMode",
            typeof(bool),
            typeof(DocumentImportQueuedSessionsScreen),
            new PropertyMetadata(true));

        /// <summary>
        /// The default is string.Empty rather than null, so a reader gets an empty string while no
        /// reason has been set.
        /// </summary>
        public static readonly DependencyProperty CanNotCreateNewSessionReasonProperty =
          DependencyProperty.Register(
            "CanNotCreateNewSessionReason",
            typeof(string),
            typeof(DocumentImportQueuedSessionsScreen),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// Unlike CanCreateNewSession, this defaults to false, so clearing stays off until a
        /// binding enables it.
        /// </summary>
        public static readonly DependencyProperty CanClearCompletedSessionsProperty =
          DependencyProperty.Register(
            "CanClearCompletedSessions",
            typeof(bool),
            typeof(DocumentImportQueuedSessionsScreen),
            new PropertyMetadata(false));

        public DocumentImportQueuedSessionsScreen()
        {
            InitializeComponent();
        }

        public ICommand CreateNewSessionCommand
        {
            // Bindings reach the value through GetValue and SetValue directly, bypassing these
            // wrappers, so logic put in any accessor here would be skipped.
            get => (ICommand)GetValue(CreateNewSessionCommandProperty);
            set => SetValue(CreateNewSessionCommandProperty, value);
        }

        public ICommand ClearCompletedSessionsCommand
        {
            get => (ICommand)GetValue(ClearCompletedSessionsCommandProperty);
            set => SetValue(ClearCompletedSessionsCommandProperty, value);
        }

        public ICommand ViewSessionResultCommand
        {
            get => (ICommand)GetValue(ViewSessionResultCommandProperty);
            set => SetValue(ViewSessionResultCommandProperty, value);
        }

        public ICommand DeleteOrCancelSessionCommand
        {
            get => (ICommand)GetValue(DeleteOrCancelSessionCommandProperty);
            set => SetValue(DeleteOrCancelSessionCommandProperty, value);
        }

        public IEnumerable ImportSessionItems
        {
            get => (IEnumerable)GetValue(ImportSessionItemsProperty);
            set => SetValue(ImportSessionItemsProperty, value);
        }

        public bool CanCreateNewSession
        {
            get => (bool)GetValue(CanCreateNewSessionProperty);
            set => SetValue(CanCreateNewSessionProperty, value);
        }

        public bool IsOnlineMode
        {
            get => (bool)GetValue(IsOnlineModeProperty);
            set => SetValue(IsOnlineModeProperty, value);
        }

        public string CanNotCreateNewSessionReason
        {
            // The cast still yields null if null is set explicitly, despite the empty-string
            // default.
            get => (string)GetValue(CanNotCreateNewSessionReasonProperty);
            set => SetValue(CanNotCreateNewSessionReasonProperty, value);
        }

        public bool CanClearCompletedSessions
        {
            get => (bool)GetValue(CanClearCompletedSessionsProperty);
            set => SetValue(CanClearCompletedSessionsProperty, value);
        }
    }
}
