/*
 * Hosts a screen with a list of failed items and expander headers. The list can be scrolled to an
 * item pushed through a bindable reactive command, and the headers open or close on a click or a
 * key press. When the command property is set, the control subscribes to it on the UI thread. Each
 * item it emits is scrolled into view, or held until the list box has loaded if it arrives
 * earlier. The subscription is replaced whenever the command changes and is released on unload.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.DocumentImport;
using ReactiveUI;
namespace ZentaNor.Client.Presentation.Views.DocumentImport
{
  /// <summary>
  /// Interaction logic for DocumentImportDetailsScreen.xaml
  /// </summary>
  public partial class DocumentImportDetailsScreen : UserControl
  {
    public static readonly DependencyProperty IsOnlineProperty =
      DependencyProperty.Register(nameof(IsOnline), typeof(bool), typeof(DocumentImportDetailsScreen), new PropertyMetadata(false));
    /// <summary>
    /// Each value this command emits is the item to scroll to; assigning a new command resubscribes
    /// through the change callback.
    /// </summary>
    public static readonly DependencyProperty ScrollToViewCommandProperty =
      DependencyProperty.Register(
        nameof(ScrollToViewCommand),
        typeof(IReactiveCommand<object>), 
        typeof(DocumentImportDetailsScreen), 
        new PropertyMetadata(null, ScrollToViewCommandChanged));

    public DocumentImportDetailsScreen()
    {
      InitializeComponent();

      // The Loaded handler replays any item that arrived before the list box was ready, then
      // detaches itself after its first run.
      FailedItemsListBox.Loaded += FailedItemsListBoxOnLoaded;
    }
    public bool IsOnline
    {
      get { return (bool)GetValue(IsOnlineProperty); }
      set { SetValue(IsOnlineProperty, value); }
    }
    public IReactiveCommand<object> ScrollToViewCommand
    {
      get { return (IReactiveCommand<object>)GetValue(ScrollToViewCommandProperty); }
      set { SetValue(ScrollToViewCommandProperty, value); }
    }

    private IDisposable scrollToViewSubscription;
    /// <summary>
    /// Holds at most one pending item, so a second request made before load overwrites the first.
    /// </summary>
    private object itemToBringIntoViewOnLoaded;

    private static void ScrollToViewCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as DocumentImportDetailsScreen)?.SubscribeToScrollToView(e.NewValue as IReactiveCommand<object>);
    }

    private void SubscribeToScrollToView(IReactiveCommand<object> newCommand)
    {
      // The old subscription is disposed first so a replaced command no longer drives scrolling; a
      // null new command leaves no subscription at all.
      scrollToViewSubscription?.Dispose();
      scrollToViewSubscription = newCommand?.ObserveOnUI().Subscribe(OnScrollToView);
    }

    private void OnScrollToView(object item)
    {
      if (item is null)
        return;
      
      // ScrollIntoView needs a loaded list, so an early item is parked here and replayed from the
      // Loaded handler.
      if (!FailedItemsListBox.IsLoaded)
      {
        itemToBringIntoViewOnLoaded = item;
        return;
      }

      var scrollViewer = this.GetScrollViewer(FailedItemsListBox);
      if (scrollViewer != null)
      {
        // Jumping to the bottom first means ScrollIntoView then scrolls back up toward the item
        // from below.
        scrollViewer.ScrollToBottom();
        FailedItemsListBox.ScrollIntoView(item);
      }
    }

    private void FailedItemsListBoxOnLoaded(object sender, RoutedEventArgs e)
    {
      // A null pending item is possible here and simply returns early inside OnScrollToView.
      OnScrollToView(itemToBringIntoViewOnLoaded);
      itemToBringIntoViewOnLoaded = null;
      FailedItemsListBox.Loaded -= FailedItemsListBoxOnLoaded;
    }
    
    /// <summary>
    /// Depth-first search that returns the first ScrollViewer found, including the starting object
    /// itself, or null if its visual tree has none.
    /// </summary>
    private ScrollViewer GetScrollViewer(DependencyObject dependencyObject)
    {
      if (dependencyObject is ScrollViewer sv)
        return sv;

      for (var i = 0; i < VisualTreeHelper.GetChildrenCount(dependencyObject); i++)
      {
        var child = VisualTreeHelper.GetChild(dependencyObject, i);
        var result = GetScrollViewer(child);
        if (result != null)
          return result;
      }

      return null;
    }
    /// <summary>
    /// Only the subscription is released; a new one is made only when the command property changes
    /// again.
    /// </summary>
    private void DocumentImportDetailsScreen_OnUnloaded(object sender, RoutedEventArgs e)
    {
      scrollToViewSubscription?.Dispose();
      scrollToViewSubscription = null;
    }
    private void ExpanderBorder_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (sender is DependencyObject dependencyObject)
      {
        var expander = dependencyObject.FindParent<Expander>();
        expander.IsExpanded = !expander.IsExpanded;
        e.Handled = true;
      }
    }

    private void ExpanderBorder_OnKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Right 
          || e.Key == Key.Left 
          || e.Key == Key.Space
          || e.Key == Key.Return)
      {
        if (sender is DependencyObject dependencyObject)
        {
          var expander = dependencyObject.FindParent<Expander>();
          // Right, Space and Return expand and Left collapses, so, for example, Space on an open
          // expander keeps it open rather than toggling it as a mouse click does.
          expander.IsExpanded = e.Key == Key.Right
                                || e.Key == Key.Space
                                || e.Key == Key.Return;
          e.Handled = true;
        }
      }
    }
  }
}
