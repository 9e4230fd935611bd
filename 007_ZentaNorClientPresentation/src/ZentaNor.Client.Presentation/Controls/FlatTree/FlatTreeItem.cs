/*
 * A list item container for the flat tree. It turns mouse clicks into commands run with its
 * DataContext, and turns changes of IsExpanded into bubbling Expanded and Collapsed routed events.
 * The IsExpanded callback picks the event, then OnExpanded or OnCollapsed queue it on the
 * dispatcher rather than raise it at once. Clicks whose source is a ToggleButton inside the item
 * skip the commands, right-button presses are swallowed, and hover handling is skipped while the
 * left button is down. FlatTree creates these containers and reads their DeleteCommand and
 * IsSelected.
 */
using ZentaNor.Client.Presentation.ViewModels.FlatTree;
using ReactiveUI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace ZentaNor.Client.Presentation.Controls.FlatTree
{
  public class FlatTreeItem: ListBoxItem
  {
    public static readonly DependencyProperty ClickCommandProperty =
      DependencyProperty.Register("ClickCommand", typeof(IReactiveCommand<object>), typeof(FlatTreeItem));

    public static readonly DependencyProperty DoubleClickCommandProperty =
      DependencyProperty.Register("DoubleClickCommand", typeof(IReactiveCommand<object>), typeof(FlatTreeItem));

    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(FlatTreeItem));

    /// <summary>
    /// Defaults to false. Each change runs OnIsExpandedChanged, which raises Expanded for true and
    /// Collapsed for false.
    /// </summary>
    public static readonly DependencyProperty IsExpandedProperty =
      DependencyProperty.Register("IsExpanded", typeof(bool), typeof(FlatTreeItem), new PropertyMetadata(OnIsExpandedChanged));

    public static readonly RoutedEvent ExpandedEvent = EventManager.RegisterRoutedEvent("Expanded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FlatTreeItem));

    public static readonly RoutedEvent CollapsedEvent = EventManager.RegisterRoutedEvent("Collapsed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FlatTreeItem));

    public event RoutedEventHandler Expanded
    {
      add => AddHandler(ExpandedEvent, value);
      remove => RemoveHandler(ExpandedEvent, value);
    }

    public event RoutedEventHandler Collapsed
    {
      add => AddHandler(CollapsedEvent, value);
      remove => RemoveHandler(CollapsedEvent, value);
    }

    public IReactiveCommand<object> ClickCommand
    {
      get => (IReactiveCommand<object>) GetValue(ClickCommandProperty);
      set => SetValue(ClickCommandProperty, value);
    }

    public IReactiveCommand<object> DoubleClickCommand
    {
      get => (IReactiveCommand<object>) GetValue(DoubleClickCommandProperty);
      set => SetValue(DoubleClickCommandProperty, value);
    }

    public CornerRadius CornerRadius
    {
      get => (CornerRadius) GetValue(CornerRadiusProperty);
      set => SetValue(CornerRadiusProperty, value);
    }

    public bool IsExpanded
    {
      get => (bool) GetValue(IsExpandedProperty);
      set => SetValue(IsExpandedProperty, value);
    }

    public static readonly DependencyProperty DeleteCommandProperty =
      DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(FlatTreeItem), new PropertyMetadata(null));

    public ICommand DeleteCommand
    {
      get => (ICommand) GetValue(DeleteCommandProperty);
      set => SetValue(DeleteCommandProperty, value);
    }

    protected virtual void OnCollapsed(RoutedEventArgs e)
    {
      // Queued at Loaded priority, so the event is raised after the current call returns and after
      // pending higher-priority work such as layout and render.
      Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new RaiseEventDelegate(RaiseEvent), e);
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
      // Base hover handling runs only while the left button is up, so pressing and dragging across
      // items does not trigger it.
      if (Mouse.LeftButton != MouseButtonState.Pressed)
      {
        base.OnMouseEnter(e);
      }
    }

    protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
    {
      // Marked handled without calling base, so the ListBoxItem's own right-button handling never
      // runs.
      e.Handled = true;
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      //event also fire on icon and text clicked
      if (!(e.Source is System.Windows.Controls.Primitives.ToggleButton))
      {
        // A ToggleButton source skips the command, but base still runs so the item is still
        // selected.
        ClickCommand?.Execute(DataContext);
      }
      base.OnMouseLeftButtonDown(e);
    }

    protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
    {
      //mouse down fires for right and middle button, not just left
      if (e.ChangedButton != MouseButton.Left)
      {
        e.Handled = true;
        return;
      }
      //events also fire on icon and text clicked
      if (!(e.Source is System.Windows.Controls.Primitives.ToggleButton))
      {
        // Same ToggleButton filter as single clicks; base is still called afterwards.
        DoubleClickCommand?.Execute(DataContext);
      }
      base.OnMouseDoubleClick(e);
    }

    private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var item = (FlatTreeItem) d;
      if ((bool) e.NewValue)
      {
        item.OnExpanded(new RoutedEventArgs(ExpandedEvent, item));
      }
      else
      {
        item.OnCollapsed(new RoutedEventArgs(CollapsedEvent, item));
      }
    }

    protected virtual void OnExpanded(RoutedEventArgs e)
    {
      // Same deferral as OnCollapsed. An override that skips base stops the event from being
      // raised.
      Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new RaiseEventDelegate(RaiseEvent), e);
    }

    /// <summary>
    /// Lets RaiseEvent be passed to Dispatcher.BeginInvoke together with its single argument.
    /// </summary>
    private delegate void RaiseEventDelegate(RoutedEventArgs e);
  }
}
