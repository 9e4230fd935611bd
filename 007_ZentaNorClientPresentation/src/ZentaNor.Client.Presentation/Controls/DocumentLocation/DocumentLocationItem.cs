/*
 * A list item that runs ClickCommand with its DataContext on each left-button press and again on a
 * left double-click. DocumentLocationsList creates these as its item containers.
 */
using ReactiveUI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZentaNor.Client.Presentation.Controls.DocumentLocation
{
  public class DocumentLocationItem: ListBoxItem
  {
    public static DependencyProperty ClickCommandProperty =
      DependencyProperty.Register("ClickCommand", typeof(IReactiveCommand<object>), typeof(DocumentLocationItem));

    public IReactiveCommand<object> ClickCommand
    {
      get => (IReactiveCommand<object>) GetValue(ClickCommandProperty);
      set => SetValue(ClickCommandProperty, value);
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        // Runs before base, so the command fires ahead of the ListBoxItem's own press handling.
        ClickCommand?.Execute(DataContext);
      base.OnMouseLeftButtonDown(e);
    }

    protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
    {
      //mouse down fires for right and middle button, not just left
      if (e.ChangedButton != MouseButton.Left)
      {
        // Marked handled and base skipped, so non-left double-clicks go no further.
        e.Handled = true;
        return;
      }

      // A left double-click runs the same command and parameter as a single press.
      ClickCommand?.Execute(DataContext);
      base.OnMouseDoubleClick(e);
    }
  }
}
