/*
 * Code-behind for a WPF control with a bool IsChecked dependency property. A left mouse-button
 * press on the control's image flips the property, so bindings and styles on IsChecked see each
 * toggle.
 */
using System.Windows;
using System.Windows.Input;

namespace ZentaNor.Client.Presentation.Controls.ActivityCenter.DocumentListItems
{
    public partial class ActivityCenterFavoriteButtonRecordControl
    {
        /// <summary>
        /// It is registered without metadata, so it starts as false and no property-changed
        /// callback runs.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool),
                typeof(ActivityCenterFavoriteButtonRecordControl));

        public ActivityCenterFavoriteButtonRecordControl()
        {
            InitializeComponent();
        }

        public bool IsChecked
        {
            get { return (bool) GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        private void ButtonImage_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsChecked = !IsChecked;
            // Marking the event handled stops the routed press from bubbling up, so parent
            // elements do not also handle the click.
            e.Handled = true;
        }
    }
}
