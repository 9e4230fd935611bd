/*
 * Exposes dependency properties for a tab selection button: normal, hover and marker icons, an
 * automation id, a command with its parameter, a checked state and a tooltip text. None of them is
 * registered with metadata, so each defaults to null, including the nullable IsChecked. The
 * code-behind's only behavior is stopping the Checked routed event at this control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZentaNor.Client.Presentation.Controls.ActivityCenter
{
    public partial class ActivityCenterTabSelectionButtonControl : UserControl
    {
        public static DependencyProperty ButtonIconProperty = DependencyProperty.Register(nameof(ButtonIcon),
            typeof(ImageSource), typeof(ActivityCenterTabSelectionButtonControl));

        /// <summary>
        /// Icon meant for the hover state, held separately from ButtonIcon.
        /// </summary>
        public static DependencyProperty ButtonHoverIconProperty = DependencyProperty.Register(nameof(ButtonHoverIcon),
            typeof(ImageSource), typeof(ActivityCenterTabSelectionButtonControl));

        /// <summary>
        /// Optional extra marker image; null when not set.
        /// </summary>
        public static DependencyProperty AdditionalMarkerIconProperty = DependencyProperty.Register(nameof(AdditionalMarkerIcon),
            typeof(ImageSource), typeof(ActivityCenterTabSelectionButtonControl));

        public static DependencyProperty AutomationIdProperty = DependencyProperty.Register(nameof(AutomationId),
            typeof(string), typeof(ActivityCenterTabSelectionButtonControl));

        /// <summary>
        /// Stored as-is with no type check, for passing to Command.
        /// </summary>
        public static DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter),
            typeof(object), typeof(ActivityCenterTabSelectionButtonControl));

        public static DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command),
            typeof(ICommand), typeof(ActivityCenterTabSelectionButtonControl));

        /// <summary>
        /// Nullable, so besides true and false it can hold an indeterminate null, which is also its
        /// default.
        /// </summary>
        public static DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked),
            typeof(bool?), typeof(ActivityCenterTabSelectionButtonControl));

        /// <summary>
        /// Registered under the name ToolTip but typed as string, which differs from the
        /// object-typed tooltip inherited from FrameworkElement.
        /// </summary>
        public static DependencyProperty ToolTipProrepty = DependencyProperty.Register(nameof(ToolTip),
            typeof(string), typeof(ActivityCenterTabSelectionButtonControl));

        public ActivityCenterTabSelectionButtonControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads and writes ToolTipProrepty, so it hides the inherited ToolTip and does not set the
        /// framework tooltip directly.
        /// </summary>
        public string ToolTip
        {
            get { return (string)GetValue(ToolTipProrepty); }
            set { SetValue(ToolTipProrepty, value); }
        }

        public ImageSource ButtonHoverIcon
        {
            get { return (ImageSource)GetValue(ButtonHoverIconProperty); }
            set { SetValue(ButtonHoverIconProperty, value); }
        }

        public ImageSource ButtonIcon
        {
            get { return (ImageSource) GetValue(ButtonIconProperty); }
            set { SetValue(ButtonIconProperty, value); }
        }

        public ImageSource AdditionalMarkerIcon
        {
            get { return (ImageSource) GetValue(AdditionalMarkerIconProperty); }
            set { SetValue(AdditionalMarkerIconProperty, value); }
        }

        public string AutomationId
        {
            get { return (string)GetValue(AutomationIdProperty); }
            set { SetValue(AutomationIdProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public bool? IsChecked
        {
            get { return (bool?) GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Marking Checked as handled keeps the routed event from bubbling on to this control's
        /// ancestors.
        /// </summary>
        private void ToggleButton_OnChecked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
