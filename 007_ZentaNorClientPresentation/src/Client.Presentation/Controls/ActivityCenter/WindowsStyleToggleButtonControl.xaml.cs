/*
 * Windows-style toggle button carrying two images, one for the normal state and one for the
 * checked state. It inherits the base class's forwarded Click and KeyDown events along with its
 * tooltip and automation id properties. Neither image is registered with metadata, so both default
 * to null.
 */
using System.Windows;
using System.Windows.Media;

namespace ZentaNor.Client.Presentation.Controls.ActivityCenter
{
    public partial class WindowsStyleToggleButtonControl : BaseWindowsStyleButtonControl
    {
        /// <summary>
        /// The field is named ButtonIconProperty but registered as ButtonIconImage, the name
        /// bindings must use.
        /// </summary>
        public static DependencyProperty ButtonIconProperty = DependencyProperty.Register(nameof(ButtonIconImage),
            typeof(ImageSource), typeof(WindowsStyleToggleButtonControl));

        /// <summary>
        /// Registered as ButtonCheckedIconImage and read through the wrapper of the same name.
        /// </summary>
        public static DependencyProperty ButtonCheckedIconProperty = DependencyProperty.Register(nameof(ButtonCheckedIconImage),
            typeof(ImageSource), typeof(WindowsStyleToggleButtonControl));

        public WindowsStyleToggleButtonControl()
        {
            InitializeComponent();
        }

        public ImageSource ButtonIconImage
        {
            get { return (ImageSource) GetValue(ButtonIconProperty); }
            set { SetValue(ButtonIconProperty, value); }
        }

        public ImageSource ButtonCheckedIconImage
        {
            get { return (ImageSource) GetValue(ButtonCheckedIconProperty); }
            set { SetValue(ButtonCheckedIconProperty, value); }
        }
    }
}
