/*
 * Defines two attached properties, a header font weight and a header foreground brush, that can be
 * set on any element. Their defaults come from the system message font weight and the system
 * control text brush. The static Get/Set pairs are the accessors XAML needs to use these as
 * attached property syntax.
 */
using System.Windows;
using System.Windows.Media;

namespace ZentaNor.Client.Presentation.Controls.DetailsPanel
{
  public class ExpanderProperties
  {
    public static readonly DependencyProperty ExpanderHeaderFontWeightProperty = DependencyProperty.RegisterAttached(
      "ExpanderHeaderFontWeight",
      typeof(FontWeight),
      typeof(ExpanderProperties),
      new PropertyMetadata(SystemFonts.MessageFontWeight));

    public static readonly DependencyProperty ExpanderHeaderForegroundProperty = DependencyProperty.RegisterAttached(
      "ExpanderHeaderForeground",
      typeof(Brush),
      typeof(ExpanderProperties),
      new PropertyMetadata(SystemColors.ControlTextBrush));

    public static FontWeight GetExpanderHeaderFontWeight(DependencyObject element) => (FontWeight) element.GetValue(ExpanderHeaderFontWeightProperty);

    public static void SetExpanderHeaderFontWeight(DependencyObject element, FontWeight value) => element.SetValue(ExpanderHeaderFontWeightProperty, value);

    public static Brush GetExpanderHeaderForeground(DependencyObject element) => (Brush)element.GetValue(ExpanderHeaderForegroundProperty);

    public static void SetExpanderHeaderForeground(DependencyObject element, Brush value) => element.SetValue(ExpanderHeaderForegroundProperty, value);
  }
}
