using System.Windows;
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Controls
{
    /// <summary>
    /// The check box of a version in the versions list, which knows the number of its version.
    /// </summary>
    public class VersionCheckBox : CheckBox
    {
        public static readonly DependencyProperty VersionNumberProperty =
            DependencyProperty.Register(nameof(VersionNumber), typeof(int), typeof(VersionCheckBox), new PropertyMetadata(0));

        public int VersionNumber
        {
            get => (int)GetValue(VersionNumberProperty);
            set => SetValue(VersionNumberProperty, value);
        }
    }
}
