/*
 * Windows-style button that adds one icon image to the base class's click, key, tooltip and
 * automation id members. The icon's dependency property field is ButtonIconProperty, but it is
 * registered under the name ButtonIconImage to match the wrapper property.
 */
using System.Windows;
using System.Windows.Media;

namespace ZentaNor.Client.Presentation.Controls.ActivityCenter
{
    public partial class WindowsStyleButtonControl : BaseWindowsStyleButtonControl
    {
        public static DependencyProperty ButtonIconProperty = DependencyProperty.Register(nameof(ButtonIconImage),
            typeof(ImageSource), typeof(WindowsStyleButtonControl));

        public WindowsStyleButtonControl()
        {
            InitializeComponent();
        }

        public ImageSource ButtonIconImage
        {
            get { return (ImageSource) GetValue(ButtonIconProperty); }
            set { SetValue(ButtonIconProperty, value); }
        }
    }
}
