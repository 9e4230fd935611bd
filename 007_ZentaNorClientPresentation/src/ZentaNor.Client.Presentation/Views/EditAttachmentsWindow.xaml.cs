/*
 * Code-behind for a window listing attachments whose names can be edited and whose order can be
 * changed. Alt+Up or Alt+Down moves the selected entry one place within the ReactiveList bound as
 * the list's items source, then scrolls to it and focuses its whole row. Mouse and drag-feedback
 * handlers set a global cursor override, which the left-button-up handler clears.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using ZentaNor.Client.Presentation.Controls;

namespace ZentaNor.Client.Presentation.Views;

/// <summary>
/// Interaction logic for EditAttachmentsWindow.xaml
/// </summary>
public partial class EditAttachmentsWindow
{
    public EditAttachmentsWindow()
    {
        this.InitializeComponent();
    }

    private void AttachmentNameEditTextboxGotFocus(object sender, RoutedEventArgs e)
    {
        // Selects the whole name on focus, so typing replaces it.
        if (sender is TripleClickTextBox attachmentNameEditTextBox) { attachmentNameEditTextBox.SelectAll(); }
    }

    private void AttachmentsListViewItemKeyDown(object sender, KeyEventArgs e)
    {
        if (Keyboard.IsKeyDown(Key.Up) || Keyboard.IsKeyDown(Key.Down))
        {
            if (Keyboard.Modifiers == ModifierKeys.Alt)
            {
                if (Keyboard.IsKeyDown(Key.Up))
                {
                    this.MoveSelectedItemToNewPositionAndFocus(this.AttachmentsListView.SelectedIndex - 1);
                }
                if (Keyboard.IsKeyDown(Key.Down))
                {
                    this.MoveSelectedItemToNewPositionAndFocus(this.AttachmentsListView.SelectedIndex + 1);
                }
            }
        }
    }

    private void MoveSelectedItemToNewPositionAndFocus(int newPosition)
    {
        // Out-of-range targets are ignored. With 3 items, Alt+Up on index 0 gives -1 and Alt+Down
        // on index 2 gives 3, so neither moves anything.
        if (newPosition < 0 || newPosition >= this.AttachmentsListView.Items.Count) { return; }

        (this.AttachmentsListView.ItemsSource as ReactiveUI.ReactiveList<ViewModels.AttachmentViewModel>).Move(this.AttachmentsListView.SelectedIndex, newPosition);
        // Uses the new index because Move has already put the item there.
        this.AttachmentsListView.ScrollIntoView(this.AttachmentsListView.Items[newPosition]);
        this.SetFocusToWholeListElement(newPosition);
    }

    private void AttachmentsListViewGiveFeedback(object sender, GiveFeedbackEventArgs e)
    {
        // The cursor override stays set after feedback ends until something resets
        // Mouse.OverrideCursor.
        if (e.Effects == DragDropEffects.Move)
        {
            Mouse.OverrideCursor = Cursors.SizeAll;
            e.Handled = true;
        }

        if (e.Effects == DragDropEffects.None)
        {
            Mouse.OverrideCursor = Cursors.No;
            e.Handled = true;
        }
    }

    private void AttachmentNameEditTextboxLostFocus(object sender, RoutedEventArgs e)
    {
        // Refocuses the row only when the element now holding keyboard focus is a
        // TripleClickTextBox; otherwise focus stays where it went.
        if (Keyboard.FocusedElement is TripleClickTextBox) { this.SetFocusToWholeListElement(this.AttachmentsListView.SelectedIndex); }
    }

    private void SetFocusToWholeListElement(int elementIndex)
    {
        (this.AttachmentsListView.ItemContainerGenerator.ContainerFromIndex(elementIndex) as System.Windows.Controls.ListViewItem)?.Focus();
    }

    private void DragableElement_MouseDown(object sender, MouseButtonEventArgs e)
    {
        Mouse.OverrideCursor = Cursors.SizeAll;
    }

    private void DragableElement_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        Mouse.OverrideCursor = null;
    }

    private void WindowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // A click on a non-focusable element goes through the lost-focus handler, which ignores
        // its null argument. The event is marked handled in every case.
        if (!((FrameworkElement)e.OriginalSource).Focusable) { this.AttachmentNameEditTextboxLostFocus(sender, null); }
        e.Handled = true;
    }
}
