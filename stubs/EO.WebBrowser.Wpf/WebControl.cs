// Stand-in for EO.WebBrowser.Wpf (namespace EO.Wpf), the WPF control that hosts an EO browser view. The engine is not here:
// the control only holds the view that is set on it.
using System.Windows;
using System.Windows.Controls;

namespace EO.Wpf
{
    public class WebControl : Control
    {
        public static readonly DependencyProperty WebViewProperty =
            DependencyProperty.Register(nameof(WebView), typeof(EO.WebBrowser.WebView), typeof(WebControl));

        public EO.WebBrowser.WebView WebView
        {
            get => (EO.WebBrowser.WebView)GetValue(WebViewProperty);
            // Setting the view only stores it here; EO's control also displays it.
            set => SetValue(WebViewProperty, value);
        }
    }

    /// <summary>A browser view made in XAML.</summary>
    public class WebView : EO.WebBrowser.WebView { }
}
