/*
 * Base class for the Windows-style buttons that re-raises its own Click and KeyDown events through
 * OnClick and OnKeyDown, passing this control as the sender instead of the inner element. It also
 * adds string ToolTip and AutomationId dependency properties. Both properties default to null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZentaNor.Client.Presentation.Controls.ActivityCenter
{
    public class BaseWindowsStyleButtonControl : UserControl
    {
        public event RoutedEventHandler Click;
        public event KeyEventHandler KeyDown;

        /// <summary>
        /// Matches the RoutedEventHandler signature, so derived controls can attach it to an inner
        /// element's Click; nothing is raised when there are no subscribers.
        /// </summary>
        protected void OnClick(object sender, RoutedEventArgs e)
        {
            Click?.Invoke(this, e);
        }

        protected void OnKeyDown(object sender, KeyEventArgs e)
        {
            KeyDown?.Invoke(this, e);
        }

        /// <summary>
        /// Registered by the literal name ToolTip with a string type on this owner, separately from
        /// the inherited tooltip.
        /// </summary>
        public static DependencyProperty ToolTipProperty = DependencyProperty.Register("ToolTip",
            typeof(string), typeof(BaseWindowsStyleButtonControl));

        public static DependencyProperty AutomationIdProperty = DependencyProperty.Register(nameof(AutomationId),
            typeof(string), typeof(BaseWindowsStyleButtonControl));

        public string ToolTip
        {
            get => (string)GetValue(ToolTipProperty);
            set => SetValue(ToolTipProperty, value);
        }

        public string AutomationId
        {
            get => (string)GetValue(AutomationIdProperty);
            set => SetValue(AutomationIdProperty, value);
        }
    }
}
