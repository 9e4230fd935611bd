/*
 * Window whose IsActivated dependency property brings the window to the foreground when it is set
 * to true.
 */
using System.Windows;

namespace ZentaNor.SyncClient.Views
{
    public partial class DefaultBrowserLoginForm : Window
    {
        /// <summary>
        /// Registered with Window as the owner type; the default is false, and IsActivatedChanged
        /// runs on every change.
        /// </summary>
        public static readonly DependencyProperty IsActivatedProperty =
            DependencyProperty.Register(
                nameof(IsActivated),
                typeof(bool),
                typeof(Window),
                new PropertyMetadata( false, IsActivatedChanged ) );


        public DefaultBrowserLoginForm()
        {
            InitializeComponent();
        }

        public bool IsActivated
        {
            get => (bool)GetValue(IsActivatedProperty);
            set => SetValue(IsActivatedProperty, value);
        }

        /// <summary>
        /// Reacts only to true: if the target is a Window that is not already active, it is
        /// activated. False values, and targets that are not windows, do nothing.
        /// </summary>
        static void IsActivatedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                if (!(d as Window)?.IsActive == true)
                    (d as Window)?.Activate();
            }
        }
    }
}
