// ReSharper disable All

using GongSolutions.Wpf.DragDrop.Utilities;
using ZentaNor.Client.Presentation.ViewModels.FlatTree;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Media;

namespace ZentaNor.Client.Presentation.Controls.FlatTree
{
  public class FlatTree: ListBox
  {
    /// <summary>
    /// Defaults to true. When false, the first in-range selection made through SelectItem does not
    /// move keyboard focus; later ones do.
    /// </summary>
    public static readonly DependencyProperty FocusOnInitialNavigationProperty = DependencyProperty.Register(
      "FocusOnInitialNavigation",
      typeof(bool),
      typeof(FlatTree),
      new PropertyMetadata(true));

    public static readonly DependencyProperty ExpandSubfoldersCommandProperty = DependencyProperty.Register(
      "ExpandSubfoldersCommand",
      typeof(IReactiveCommand<object>),
      typeof(FlatTree),
      new PropertyMetadata(default(IReactiveCommand<object>)));

    /// <summary>
    /// Each new non-null command is re-subscribed in SelectItemCommandChanged, so every value the
    /// command produces becomes a selection request.
    /// </summary>
    public static readonly DependencyProperty SelectItemCommandProperty = DependencyProperty.Register(
      "SelectItemCommand",
      typeof(IReactiveCommand<object>),
      typeof(FlatTree),
      new PropertyMetadata(default(IReactiveCommand<object>), SelectItemCommandChanged));

    /// <summary>
    /// Read in OnPreviewKeyDown: when true, Enter on the item that is already selected is left
    /// unhandled.
    /// </summary>
    public static readonly DependencyProperty TriggerDefaultButtonOnSecondEnterProperty = DependencyProperty.Register(
      "TriggerDefaultButtonOnSecondEnter",
      typeof(bool),
      typeof(FlatTree),
      new PropertyMetadata(false));

    public static readonly DependencyProperty EnterKeyBindingProperty = DependencyProperty.Register(
      "EnterKeyBinding",
      typeof(KeyBinding),
      typeof(FlatTree));

    /// <summary>
    /// Pending selection for a view model not yet in Items. The CollectionChanged handler offers
    /// each added item to it, and any selection change clears it. It is guarded by selectionLock.
    /// </summary>
    private Action<object> selectOnAddedAction;
    private IDisposable selectItemCommandSubscription;

    private readonly object selectionLock = new object();
    /// <summary>
    /// Passed to EnableCollectionSynchronization, so WPF takes this lock when it reads the
    /// collection, which lets the bound source change from other threads.
    /// </summary>
    private readonly object @lock = new object();

    /// <summary>
    /// Stays true until the first in-range SelectItem(int) call; only that first call can skip
    /// focusing.
    /// </summary>
    private bool isInitialNavigation = true;

    public FlatTree()
    {
      BindingOperations.EnableCollectionSynchronization(Items, @lock);
      ((INotifyCollectionChanged) Items).CollectionChanged += FlatTree_CollectionChanged;
      DataContextChanged += FlatTree_DataContextChanged;
      SelectionChanged += FlatTree_SelectionChanged;
      Unloaded += FlatTree_Unloaded;
      Loaded += FlatTree_Loaded;
    }

    public bool FocusOnInitialNavigation
    {
      get => (bool) GetValue(FocusOnInitialNavigationProperty);
      set => SetValue(FocusOnInitialNavigationProperty, value);
    }

    public IReactiveCommand<object> ExpandSubfoldersCommand
    {
      get => (IReactiveCommand<object>) GetValue(ExpandSubfoldersCommandProperty);
      set => SetValue(ExpandSubfoldersCommandProperty, value);
    }

    public IReactiveCommand<object> SelectItemCommand
    {
      get => (IReactiveCommand<object>) GetValue(SelectItemCommandProperty);
      set => SetValue(SelectItemCommandProperty, value);
    }

    public KeyBinding EnterKeyBinding
    {
      get => (KeyBinding) GetValue(EnterKeyBindingProperty);
      set => SetValue(EnterKeyBindingProperty, value);
    }

    public bool TriggerDefaultButtonOnSecondEnter
    {
      get => (bool) GetValue(TriggerDefaultButtonOnSecondEnterProperty);
      set => SetValue(TriggerDefaultButtonOnSecondEnterProperty, value);
    }

    private static void SelectItemCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var view      = d as FlatTree;
      var selectCmd = e.NewValue as IReactiveCommand<object>;
      if (view != null && selectCmd != null)
      {
        // The old subscription is disposed before the new one is stored, so only one subscription
        // is held. A null new value changes nothing.
        view?.selectItemCommandSubscription?.Dispose();
        view.selectItemCommandSubscription = selectCmd.ObserveOnUI().Subscribe(view.SelectItem);
      }
    }

    private void FlatTree_Loaded(object sender, RoutedEventArgs e)
    {
      // Restores the subscription after an Unloaded/Loaded cycle, since Unloaded disposes it.
      if (selectItemCommandSubscription == null && SelectItemCommand != null)
        selectItemCommandSubscription = SelectItemCommand.ObserveOnUI().Subscribe(SelectItem);
    }

    private void FlatTree_Unloaded(object sender, RoutedEventArgs e)
    {
      selectItemCommandSubscription?.Dispose();
      // Nulling the field is what lets FlatTree_Loaded subscribe again.
      selectItemCommandSubscription = null;
    }

    private void FlatTree_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      foreach (var removedItem in e.RemovedItems)
      {
        // Keeps view model IsSelected flags in step with the list. A deselected item's flag is
        // cleared, and only written when it is still set.
        if (removedItem is IFlatTreeItemViewModel item)
          if (item.IsSelected)
            item.IsSelected = false;
      }
    }

    private void FlatTree_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (e.NewValue is IItemsDispatcher itemsHost)
      {
        // Hands the list's dispatcher to a data context that implements IItemsDispatcher.
        itemsHost.ItemsDispatcher = Items.Dispatcher;
      }
    }
    private void FlatTree_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        // Only Add and Replace can bring in the instance a deferred SelectItem is waiting for;
        // other actions are ignored.
        case NotifyCollectionChangedAction.Add:
        case NotifyCollectionChangedAction.Replace:
          if (e.NewItems != null)
          {
            foreach (var newItem in e.NewItems)
            {
              // The action can call SelectItem(object), which takes selectionLock again. C# lock
              // is reentrant on the same thread, so this does not deadlock.
              lock (selectionLock)
                selectOnAddedAction?.Invoke(newItem);
            }
          }
          break;
      }
    }

    /// <summary>
    /// Every generated container is a FlatTreeItem, which SelectItem(int) and OnKeyDown rely on
    /// when they cast containers.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride() => new FlatTreeItem();
    protected override bool           IsItemItsOwnContainerOverride(object item) => item is FlatTreeItem;

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      // While Alt is held, WPF reports Key.System and puts the real key in SystemKey, hence both
      // checks. Alt+Up asks SelectItemCommand to select the parent. The method returns without
      // calling base even when there is no parent.
      if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
        if (e.Key == Key.Up || e.SystemKey == Key.Up)
        {
          if ((e.OriginalSource as FlatTreeItem)?.DataContext is IFlatTreeItemViewModel viewModel && viewModel.ParentItem != null)
          {
            SelectItemCommand.Execute(viewModel.ParentItem);
            e.Handled = true;
          }
          return;
        }
      // Base runs first, so the list's own Enter handling happens before EnterKeyBinding's
      // command.
      base.OnPreviewKeyDown(e);
      if (e.Key == Key.Return && EnterKeyBinding != null)
      {
        if (e.OriginalSource is FlatTreeItem item)
        {
          EnterKeyBinding.Command?.Execute(EnterKeyBinding.CommandParameter);
          // Left unhandled only when the focused item is already selected and
          // TriggerDefaultButtonOnSecondEnter is true, so that Enter can keep routing. Any other
          // Enter on an item stops here.
          e.Handled = item?.DataContext != SelectedItem || !TriggerDefaultButtonOnSecondEnter;
        }
      }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // Each case clears handled when it does nothing, and only unhandled keys reach base. Add,
      // Subtract, Multiply and Separator are numeric keypad keys.
      bool handled = true;
      switch (e.Key)
      {
        case Key.Add:
          if (((e.OriginalSource as FlatTreeItem)?.DataContext is IFlatTreeItemViewModel viewModel) && viewModel.IsExpanderVisible)
            viewModel.IsExpanded = true;
          break;

        case Key.Subtract:
          if (((e.OriginalSource as FlatTreeItem)?.DataContext is IFlatTreeItemViewModel itemToCollapse) && itemToCollapse.IsExpanderVisible)
            itemToCollapse.IsExpanded = false;
          break;

        // Keypad Multiply is swallowed: handled stays true and base never sees it.
        case Key.Multiply:
          break;

        case Key.Separator:
          handled = false;
          break;

        case Key.Down:
          // Ctrl+Down and Ctrl+Up move the selection by index. SelectItem(int) ignores
          // out-of-range indexes, so Ctrl+Up at index 0 (target -1) does nothing, though the key
          // is still handled.
          if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            SelectItem(SelectedIndex + 1);
          else handled = false;
          break;

        case Key.Up:
          if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            SelectItem(SelectedIndex - 1);
          else handled = false;
          break;

        case Key.Left:
          // Left collapses an expanded item, otherwise moves the selection to its parent. A
          // collapsed root item does nothing, but the key is still handled.
          if ((e.OriginalSource as FlatTreeItem)?.DataContext is IFlatTreeItemViewModel leftKeyItem)
          {
            if (leftKeyItem.IsExpanded)
              leftKeyItem.IsExpanded = false;
            else
            if (leftKeyItem.ParentItem != null)
              SelectItem(leftKeyItem.ParentItem);
          }
          else handled = false;
          break;

        case Key.Right:
          if ((e.OriginalSource as FlatTreeItem)?.DataContext is IFlatTreeItemViewModel rightKeyItem)
          {
            // Right selects the first child of an expanded item, otherwise expands the item when
            // it shows an expander.
            if (rightKeyItem.IsExpanded)
              SelectItem(rightKeyItem.ChildItems.FirstOrDefault());
            else
              if(rightKeyItem.IsExpanderVisible)
                rightKeyItem.IsExpanded = true;
          }
          else handled = false;
          break;

        case Key.Delete:
          // Finds the container of the selected item and runs its DeleteCommand with the selected
          // view model. Without such a container or command, base gets the key.
          if ((ItemContainerGenerator.ContainerFromItem(SelectedItem) as FlatTreeItem) is FlatTreeItem selectedItem
              && selectedItem.DeleteCommand != null
              && selectedItem.DeleteCommand.CanExecute(selectedItem))
          {
            selectedItem.DeleteCommand.Execute(SelectedItem);
          }
          else handled = false;
          break;

        default:
          handled = false;
          break;
      }

      if (!handled)
        base.OnKeyDown(e);
    }

    /// <summary>
    /// Selects a view model now if it is in Items. Otherwise it arms selectOnAddedAction to select
    /// it when an Add or Replace brings in the same instance; the == on object is reference
    /// equality.
    /// </summary>
    private void SelectItem(object viewModel)
    {
      lock(selectionLock)
      {
        var index = Items.IndexOf(viewModel);
        if (index != -1)
        {
          // Drops any earlier pending request, so that instance can't take the selection later
          // when it is added.
          selectOnAddedAction = null;
          SelectItem(index, viewModel);
        }
        else
        {
          // When the instance arrives, the action calls SelectItem again, which now finds it by
          // index and clears the action; the assignment after the call clears it too.
          selectOnAddedAction = model =>
          {
            if(model == viewModel) 
            {
              SelectItem(model);
              selectOnAddedAction = null;
            }
          };
        }
      }
    }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
      lock(selectionLock)
      {
        // Any selection change, whether made by the user or by code, cancels a pending deferred
        // selection.
        selectOnAddedAction = null;
      }
      base.OnSelectionChanged(e);
    }

    private void SelectItem(int index, object viewModel = null)
    {
      // Out-of-range indexes are ignored. Containers may be virtualized, so items are scrolled
      // into view to make their containers exist before they are changed.
      if (index >= 0 && index < Items.Count)
      {
        // Clears IsSelected on the old container directly. If that container isn't generated,
        // scrolling the old item into view generates it first.
        if (SelectedIndex >= 0 && SelectedIndex != index)
        {
          if (ItemContainerGenerator.ContainerFromItem(Items[SelectedIndex]) is FrameworkElement fe)
          {
            if (fe is FlatTreeItem selectedFlatTreeItem)
              selectedFlatTreeItem.IsSelected = false;
          }
          else
          {
            ScrollIntoView(Items[SelectedIndex]);
            if (ItemContainerGenerator.ContainerFromItem(Items[SelectedIndex]) is FlatTreeItem flatTreeItem)
              flatTreeItem.IsSelected = false;
          }
        }

        // If the target has no container, ScrollIntoView generates one. Then, for a ScrollViewer
        // that scrolls by item, the horizontal offset becomes the container's left bound minus
        // half the viewport; for example, Left 500 and ViewportWidth 300 give 350.
        FrameworkElement selectedContainer = ItemContainerGenerator.ContainerFromItem(Items[index]) as FrameworkElement;
        if(selectedContainer == null)
        {
          ScrollIntoView(Items[index]);
          selectedContainer = ItemContainerGenerator.ContainerFromItem(Items[index]) as FrameworkElement;

          if (selectedContainer != null)
          {
            if (selectedContainer.GetVisualAncestor<ScrollViewer>() is ScrollViewer scrollViewer
              && scrollViewer.CanContentScroll)
            {
              var bounds = VisualTreeHelper.GetDescendantBounds(selectedContainer);
              scrollViewer.ScrollToHorizontalOffset(bounds.Left - scrollViewer.ViewportWidth / 2);
            }
          }
        }

        // Setting SelectedIndex raises OnSelectionChanged, which also clears selectOnAddedAction.
        SelectedIndex = index;
        // Focus is skipped only on the first navigation with FocusOnInitialNavigation false. The
        // flag is set false right after, so every later call focuses.
        if(FocusOnInitialNavigation || !isInitialNavigation)
        {
          selectedContainer?.Focus();
          Keyboard.Focus(selectedContainer);
        }

        isInitialNavigation = false;
      }
    }
  }
}
