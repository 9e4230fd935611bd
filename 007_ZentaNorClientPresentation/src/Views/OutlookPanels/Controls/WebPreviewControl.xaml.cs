/*
 * Shows a URL in an embedded EO web view, which is created lazily on the first Url change and
 * released when the control unloads. Setting Url loads the page and recreates the view once if
 * loading throws. HideWebControl swaps the preview for a busy indicator and is cleared when the
 * view reports that loading has finished. New-window requests leave the control only for absolute
 * http or https addresses.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using EO.Wpf;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using EoWebview = EO.WebBrowser.WebView;
using EoWebControl = EO.Wpf.WebControl;
using Point = System.Windows.Point;

namespace ZentaNor.Client.Presentation.Views.OutlookPanels.Controls
{
  /// <summary>
  /// Interaction logic for WebPreviewControl.xaml
  /// </summary>
  public partial class WebPreviewControl : UserControl
  {
    /// <summary>
    /// Null until the first Url change and again after ReleaseWebView; the next Url change creates
    /// it anew.
    /// </summary>
    private EO.WebBrowser.WebView webView;

    public static DependencyProperty
      UrlProperty = DependencyProperty.Register
        (
         "Url",
         typeof( string ),
         typeof( WebPreviewControl ),
         new UIPropertyMetadata( OnUrlChanged )
        );

    public static DependencyProperty
      HideWebControlProperty = DependencyProperty.Register
        (
         "HideWebControl",
         typeof( bool ),
         typeof( WebPreviewControl ),
         new UIPropertyMetadata( OnHideChanged )
        );

    readonly Guid controlGuid = Guid.NewGuid();

    public WebPreviewControl() { InitializeComponent(); }

    private static void OnUrlChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var webControl = o as WebPreviewControl;
      if(webControl == null)
        return;

      if(webControl.webView == null)
        CreateWebView( webControl );

      try
      {
        // A failure here triggers one release, recreate and retry; an exception thrown by the
        // retry is not caught here.
        webControl.webView.LoadUrl( (string)e.NewValue );
      }
      catch (Exception ex)
      {
        TracingHelper.WriteIfEnabled($"LoadUrl exception. Trying to recreate webView. Exception: {ex}");
        ReleaseWebView(webControl);
        CreateWebView(webControl);

        webControl.webView.LoadUrl((string)e.NewValue);
      }
    }

    private static void ReleaseWebView( WebPreviewControl wc )
    {
      // After disposal the view is detached from PreviewControl and the field is cleared, so the
      // next Url change builds a fresh view.
      wc.webView?.Dispose();
      wc.PreviewControl.WebView = null;
      wc.webView = null;
    }

    private static void CreateWebView( WebPreviewControl wc )
    {
      Action action = () =>
                      {
                        wc.webView = new EO.Wpf.WebView();
                        wc.webView.IsLoadingChanged += wc.WebView_IsLoadingChanged;
                        wc.webView.NewWindow        += wc.WebView_OnNewWindow;

                        wc.PreviewControl.WebView = wc.webView;
                      };
      // Creation runs on the control's dispatcher thread; a caller on another thread waits until
      // the queued action finishes, so webView is set when this returns.
      if ( wc.Dispatcher.CheckAccess() )
        action.Invoke();
      else
        wc.Dispatcher.BeginInvoke( action ).Wait();
    }

    static void OnHideChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var webControl = o as WebPreviewControl;
      if(webControl == null)
        return;

      // True shows the busy indicator and hides the preview while keeping its layout space, since
      // Hidden is used rather than Collapsed.
      webControl.LoadingIndicator.IsBusy = (bool)e.NewValue;
      webControl.PreviewControl.Visibility = (bool)e.NewValue ? Visibility.Hidden : Visibility.Visible;
    }

    public string Url
    {
      get => (string)GetValue( UrlProperty );
      set => SetValue( UrlProperty, value );
    }

    public bool HideWebControl
    {
      get => (bool)GetValue( HideWebControlProperty );
      set => SetValue( HideWebControlProperty, value);
    }

    void WebView_IsLoadingChanged( object sender, EventArgs e )
    {
      var view = sender as EO.Wpf.WebView;
      if(view != null)
      {
        // Hide document control when the content of the webControl is still loading
        bool hide = view.IsLoading;

        // Only the finished state clears the flag; the start of loading never sets it, so hiding
        // depends on whoever sets HideWebControl.
        if(hide == false)
          HideWebControl = false;
      }
    }

    private void WebView_OnNewWindow( object sender, EO.WebBrowser.NewWindowEventArgs e )
    {
      try
      {
        if ( !Uri.TryCreate( e.TargetUrl, UriKind.Absolute, out var targetUri )
             || ( targetUri.Scheme != Uri.UriSchemeHttp && targetUri.Scheme != Uri.UriSchemeHttps ) )
          return;

        Process.Start( targetUri.AbsoluteUri );
      }
      catch
      {
        // ignored
      }
    }

    /// <summary>
    /// Once released, the view returns only on a Url change, and setting the same Url value again
    /// does not fire OnUrlChanged.
    /// </summary>
    private void WebControlUnloaded( object sender, RoutedEventArgs e ) { ReleaseWebView(this); }
  }
}
