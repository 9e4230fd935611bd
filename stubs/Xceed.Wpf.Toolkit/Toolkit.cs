// Stand-in for the Xceed WPF Toolkit: plain controls with the dependency properties that the views set; their templates
// and visual behaviour are not rebuilt.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>Shows BusyContent over its content while IsBusy is set.</summary>
    public class BusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(nameof(IsBusy), typeof(bool),
            typeof(BusyIndicator), new PropertyMetadata(false, (d, e) => ((BusyIndicator)d).OnIsBusyChanged(e)));

        public static readonly DependencyProperty BusyContentProperty =
            DependencyProperty.Register(nameof(BusyContent), typeof(object), typeof(BusyIndicator));

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public object BusyContent
        {
            get => GetValue(BusyContentProperty);
            set => SetValue(BusyContentProperty, value);
        }

        protected virtual void OnIsBusyChanged(DependencyPropertyChangedEventArgs e) { }
    }

    /// <summary>A message box shown inside a window: it keeps the message and the answer, and raises Closed when answered.</summary>
    public class MessageBox : ContentControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(MessageBox));

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register(nameof(Caption), typeof(string), typeof(MessageBox));

        public event DragDeltaEventHandler HeaderDragDelta;
        public event EventHandler Closed;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public MessageBoxButton Button { get; private set; }
        public MessageBoxImage ImageType { get; private set; }
        public MessageBoxResult DefaultResult { get; private set; }
        public MessageBoxResult MessageBoxResult { get; private set; } = MessageBoxResult.None;

        public void ShowMessageBox(string messageText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            (Text, Caption, Button, ImageType, DefaultResult) = (messageText, caption, button, icon, defaultResult);
            MessageBoxResult = MessageBoxResult.None;
        }

        /// <summary>Answers the message box (as a click on one of its buttons does) and closes it.</summary>
        public void Close(MessageBoxResult result)
        {
            MessageBoxResult = result;
            Closed?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseHeaderDragDelta(DragDeltaEventArgs e) => HeaderDragDelta?.Invoke(this, e);
    }

    /// <summary>A page of a wizard.</summary>
    public class WizardPage : ContentControl
    {
        // Raised when the page becomes the wizard's current page.
        public static readonly RoutedEvent EnterEvent =
            EventManager.RegisterRoutedEvent(nameof(Enter), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WizardPage));

        public event RoutedEventHandler Enter
        {
            add => AddHandler(EnterEvent, value);
            remove => RemoveHandler(EnterEvent, value);
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(WizardPage));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register(nameof(Description), typeof(string), typeof(WizardPage));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid.Editors
{
    // Part 007 imports this namespace (the property grid's editors); it uses none of its types.
    internal static class NamespaceOfTheEditors { }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    // Marks a property that the property grid shows as an expandable object (044's ProfileAttribute).
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public class ExpandableObjectAttribute : System.Attribute { }
}
