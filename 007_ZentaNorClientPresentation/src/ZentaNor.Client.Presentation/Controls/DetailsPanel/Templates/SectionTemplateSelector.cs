/*
 * Picks a section's template by resource key, built from the item's type name plus "Template". For
 * example, an item of type NotesSection looks up "NotesSectionTemplate".
 */
using System.Windows;
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Controls.DetailsPanel.Templates
{
  public class SectionTemplateSelector:DataTemplateSelector
  {
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      FrameworkElement element = container as FrameworkElement;

      if (element != null && item != null)
      {
        // FindResource searches from the container upward and throws if the key is missing. A
        // resource that isn't a DataTemplate gives null.
        return element.FindResource(item.GetType().Name + "Template") as DataTemplate;
      }

      // Reached when the container isn't a FrameworkElement or the item is null.
      return base.SelectTemplate(item, container);
    }
  }
}
