/*
 * A borderless-style WPF popup base whose control template must supply a Grid named PART_Movable
 * and a Button named PART_PopupClose. On Loaded it looks up both parts: pressing the left button
 * on the grid drags the window, and any mouse press on the button closes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZentaNor.Client.Presentation.Views
{
    public class BasePopupWindow : Window
    {
        private Grid partMovable;
        private Button partClose;

        public BasePopupWindow()
        {
            // Handlers are attached here because template parts can only be found after the
            // template is applied.
            Loaded += new RoutedEventHandler(WindowLoaded);
            Unloaded += new RoutedEventHandler(BasePopupWindow_Unloaded);
        }

        private void BasePopupWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            partMovable.MouseLeftButtonDown -= new MouseButtonEventHandler(PreviewMouseDown_Window);
            Loaded -= new RoutedEventHandler(WindowLoaded);
        }

        public void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // FindName returns null when a part is missing; the cast then gives null and the
            // subscription on the next line throws.
            partMovable = (Grid)(sender as Window).Template.FindName("PART_Movable", this);
            partMovable.PreviewMouseDown += new MouseButtonEventHandler(PreviewMouseDown_Window);

            partClose = (Button)(sender as Window).Template.FindName("PART_PopupClose", this);
            partClose.PreviewMouseDown += new MouseButtonEventHandler(PartClose_PreviewMouseDown);
        }

        public bool IsHeaderVisible
        {
            set { SetValue(IsHeaderVisibleProperty, value); }
            get { return (bool)GetValue(IsHeaderVisibleProperty); }
        }

        /// <summary>
        /// Defaults to true, so the header shows unless a style or caller turns it off.
        /// </summary>
        public static readonly DependencyProperty IsHeaderVisibleProperty = DependencyProperty.Register
            (
                "IsHeaderVisible", typeof(bool), typeof(BasePopupWindow),
                new PropertyMetadata(true)
            );

        private void PartClose_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        void PreviewMouseDown_Window(object sender, MouseButtonEventArgs e)
        {
            // PreviewMouseDown fires for any button, so dragging is limited to when the left
            // button is down.
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        void ClosePopupEvent(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
