/*
 * Code-behind for a user control that exposes a caption and three integers (current, minimum and
 * maximum) as dependency properties, so markup can bind them. The class adds no logic beyond
 * loading its markup in the constructor. Every property reads and writes through its registered
 * dependency property.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZentaNor.SyncClient.Controls
{
    /// <summary>
    ///     Interaction logic for NumericSettingSliderControl.xaml
    /// </summary>
    public partial class NumericSettingSliderControl : UserControl
    {
        /// <summary>
        /// The metadata gives no default value, so the caption starts as null.
        /// </summary>
        public static readonly DependencyProperty SettingCaptionProperty =
            DependencyProperty.Register(nameof(SettingCaption), typeof(string), typeof(NumericSettingSliderControl),
                new UIPropertyMetadata());

        /// <summary>
        /// The integer properties default to 0. No coercion callback is registered, so nothing here
        /// keeps the current value between the minimum and the maximum.
        /// </summary>
        public static readonly DependencyProperty SettingCurrentValueProperty =
            DependencyProperty.Register(nameof(SettingCurrentValue), typeof(int), typeof(NumericSettingSliderControl),
                new UIPropertyMetadata());

        public static readonly DependencyProperty SettingMinimumValueProperty =
            DependencyProperty.Register(nameof(SettingMinimumValue), typeof(int), typeof(NumericSettingSliderControl),
                new UIPropertyMetadata());

        public static readonly DependencyProperty SettingMaximumValueProperty =
            DependencyProperty.Register(nameof(SettingMaximumValue), typeof(int), typeof(NumericSettingSliderControl),
                new UIPropertyMetadata());

        public NumericSettingSliderControl()
        {
            // Loads the control's markup; named elements declared there exist only after this
            // call.
            InitializeComponent();
        }

        public string SettingCaption
        {
            get => (string) GetValue(SettingCaptionProperty);
            set => SetValue(SettingCaptionProperty, value);
        }

        public int SettingCurrentValue
        {
            get => (int) GetValue(SettingCurrentValueProperty);
            set => SetValue(SettingCurrentValueProperty, value);
        }

        public int SettingMinimumValue
        {
            get => (int) GetValue(SettingMinimumValueProperty);
            set => SetValue(SettingMinimumValueProperty, value);
        }

        public int SettingMaximumValue
        {
            get => (int) GetValue(SettingMaximumValueProperty);
            set => SetValue(SettingMaximumValueProperty, value);
        }
    }
}
