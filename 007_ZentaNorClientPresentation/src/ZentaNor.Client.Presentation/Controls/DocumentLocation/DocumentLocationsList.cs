/*
 * An ItemsControl that wraps each item in a DocumentLocationItem, unless the item already is one.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Controls.DocumentLocation
{
  public class DocumentLocationsList: ItemsControl
  {
    protected override DependencyObject GetContainerForItemOverride() => new DocumentLocationItem();
    protected override bool           IsItemItsOwnContainerOverride(object item) => item is DocumentLocationItem;
  }
}
