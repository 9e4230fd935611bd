/*
 * A user control that shows a section loading error. Its TextForeground dependency property
 * defaults to red, and the control is collapsed at construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZentaNor.Client.Presentation.Controls.DetailsPanel
{
  public partial class SectionLoadingError: UserControl
  {
    public static readonly DependencyProperty TextForegroundProperty =
      DependencyProperty.Register("TextForeground",
        typeof(Brush),
        typeof(SectionLoadingError),
        new PropertyMetadata(Brushes.Red));

    public SectionLoadingError()
    {
      InitializeComponent();
      // Hidden from the start; it stays collapsed until something changes Visibility.
      Visibility = Visibility.Collapsed;
    }

    public Brush TextForeground
    {
      get => (Brush) GetValue(TextForegroundProperty);
      set => SetValue(TextForegroundProperty, value);
    }
  }
}
