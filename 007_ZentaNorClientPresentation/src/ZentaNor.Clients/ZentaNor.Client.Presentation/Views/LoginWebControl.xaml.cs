/*
 * Hosts a web view for a sign-in page and passes its navigation, URL, new-window and load-failure
 * events on to WPF listeners, raised on the control's dispatcher. Setting Url loads a page.
 * Setting OAuthUrl arms capture of the ASP.NET session cookie from the response to that exact URL,
 * and later requests that carry that cookie get the captured value. When the engine starts,
 * cookies are cleared but fedIDAcct is kept, unless the OAuth URL contains whr=clear, in which
 * case fedIDAcct is deleted instead. A static map from each web view to its rebuild action lets
 * the shared runtime exception handler replace a failing view with a fresh one at the same URL.
 * WebViewReadyCommand runs once the view is ready, or is held back until a command is bound.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using EO.Base;
using EO.WebBrowser;
using EO.WebEngine;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using Runtime = EO.Base.Runtime;
using WebView = EO.Wpf.WebView;

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for LoginWebControl.xaml
    /// </summary>
    public partial class LoginWebControl
    {
        /// <summary>
        /// Static so that Runtime_Exception, which is also static, can find an instance's rebuild
        /// action from the view that raised the error. Entries are removed when a view is disposed
        /// on unload or rebuild.
        /// </summary>
        private static Dictionary<WebView, Action> recreateWebViewActions = new Dictionary<WebView, Action>();
        /// <summary>
        /// When a command is assigned, WebViewReadyCommandChangedCallback runs it if readiness was
        /// signalled earlier while no command was bound.
        /// </summary>
        public static readonly DependencyProperty WebViewReadyCommandProperty = DependencyProperty.Register(
            nameof(WebViewReadyCommand),
            typeof(ICommand),
            typeof(LoginWebControl),
            new PropertyMetadata(null,
                WebViewReadyCommandChangedCallback));

        /// <summary>
        /// Set when the view became ready before WebViewReadyCommand was bound.
        /// WebViewReadyCommandChangedCallback consumes it and resets it.
        /// </summary>
        private bool triggerWebViewReadyCommand;
        /// <summary>
        /// Session id captured from the OAuthUrl response. It is reset to empty whenever OAuthUrl
        /// changes, and while it is empty, BeforeRequestLoad leaves session cookies untouched.
        /// </summary>
        private string OAuthSessionId;
        /// <summary>
        /// True while OAuthUrl is non-empty, and gates session-id capture in AfterReceiveHeaders.
        /// </summary>
        private bool manageAspSessionId;
        private const string AspSessionIdKey = "ASP.NET_SessionId";
        private const string FedIdKey = "fedIDAcct";
        private const string WhrClearParameter = "whr=clear";
        /// <summary>
        /// True when OAuthUrl contains whr=clear in any letter case. It stops DefaultEngine_Started
        /// from clearing cookies.
        /// </summary>
        private bool isWhrClear;

        public LoginWebControl()
        {
            // Runtime.Exception is a static event, so each instance subscribes here and the
            // Unloaded handler unsubscribes.
            Runtime.Exception += Runtime_Exception;

            try
            {
                // If the engine is already running, cookies are cleared now; otherwise clearing
                // waits for its Started event.
                if (Engine.Default.State == EngineState.Started)
                    ClearCookies(true);
                else
                    Engine.Default.Started += DefaultEngine_Started;
            }
            catch (Exception ex)
            {
                // Failures here are traced and swallowed so the control still builds its view.
                TracingHelper.WriteIfEnabled(ex.ToString());
            }

            InitializeComponent();

            // The view declared in XAML is registered so that runtime errors from it lead to
            // RecreateWebView.
            recreateWebViewActions.Add(WebView, RecreateWebView);
            WebView.UrlChanged += WebViewUrlChanged;
            WebView.BeforeNavigate += WebViewBeforeNavigate;
            WebView.LoadCompleted += WebViewLoadCompleted;
            WebView.NewWindow += WebViewOnNewWindow;
            WebView.LoadFailed += WebViewOnLoadFailed;
            WebView.BeforeRequestLoad += WebView_BeforeRequestLoad;
            WebView.AfterReceiveHeaders += WebView_AfterReceiveHeaders;
            WebView.IsReadyChanged += WebView_IsReadyChanged;
            WebView.NeedClientCertificate += WebView_NeedClientCertificate;

            Loaded += LoginWebControl_Loaded;
            // On unload the handlers are detached, the view is disposed and unregistered, and the
            // field is set to null, so a later Loaded builds a new view through CreateVebView.
            Unloaded += (sender, args) =>
            {
                Runtime.Exception -= Runtime_Exception;
                Engine.Default.Started -= DefaultEngine_Started;

                // Stops a repeated unload from touching a view that was already disposed.
                if (WebView == null)
                    return;

                WebView.UrlChanged -= WebViewUrlChanged;
                WebView.BeforeNavigate -= WebViewBeforeNavigate;
                WebView.LoadCompleted -= WebViewLoadCompleted;
                WebView.NewWindow -= WebViewOnNewWindow;
                WebView.LoadFailed -= WebViewOnLoadFailed;
                WebView.BeforeRequestLoad -= WebView_BeforeRequestLoad;
                WebView.IsReadyChanged -= WebView_IsReadyChanged;
                WebView.NeedClientCertificate -= WebView_NeedClientCertificate;

                WebView.Dispose();

                if (recreateWebViewActions.ContainsKey(WebView))
                    recreateWebViewActions.Remove(WebView);

                WebView = null;
            };
        }

        /// <summary>
        /// Reads fedIDAcct before deleting every cookie and writes it back afterwards, so with
        /// preserveFedIdCookie true that cookie is the one that survives. Exceptions are printed
        /// and rethrown: the constructor traces them, while in DefaultEngine_Started they end its
        /// background task.
        /// </summary>
        private void ClearCookies(bool preserveFedIdCookie)
        {
            try
            {
                Cookie fedIdCookie = null;

                if (preserveFedIdCookie)
                    fedIdCookie = Engine.Default.CookieManager.GetCookies(null, true).Get(FedIdKey);

                Engine.Default.CookieManager.FlushCookieStore();
                Engine.Default.CookieManager.DeleteCookies(null, null);

                // Null when preservation was off or no such cookie existed, and then nothing is
                // restored.
                if (fedIdCookie != null)
                    Engine.Default.CookieManager.SetCookie(fedIdCookie);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Runs once because it unsubscribes itself. Clearing runs on a pool thread that polls
        /// every 300 ms while the engine is still Starting, and it clears only if the engine ends
        /// up Started, so a failed start leaves cookies alone.
        /// </summary>
        private void DefaultEngine_Started(object sender, EngineEventArgs e)
        {
            if (!isWhrClear)
            {
                Task.Run(() =>
                {
                    while (Engine.Default.State == EngineState.Starting)
                    {
                        Thread.Sleep(300);
                    }

                    if (Engine.Default.State == EngineState.Started)
                        ClearCookies(!isWhrClear);
                });
            }

            Engine.Default.Started -= DefaultEngine_Started;
        }

        #region Client Certificate
        /// <summary>
        /// Gathers personal-store certificates that are within their validity dates and list the
        /// enhanced-key-usage OID tested below. They are filtered by the server's trusted issuers,
        /// or by none when the server names no issuers. If there are no candidates, or the dialog
        /// returns no single choice, the request goes on without a certificate. The store is closed
        /// in every path.
        /// </summary>
        private void WebView_NeedClientCertificate(object sender, NeedClientCertificateEventArgs e)
        {
            X509Store store = null;

            try
            {
                // Opening by StoreName alone uses the current user's personal store.
                store = new X509Store(StoreName.My);
                store.Open(OpenFlags.ReadOnly);

                var collection = new X509Certificate2Collection();
                foreach (var trustedAuthority in e.TrustedAuthorities)
                {
                    // Each trusted authority is turned into a distinguished name so that Find can
                    // match certificates by its issuer-name string.
                    var distinguishedName = new X500DistinguishedName(trustedAuthority);

                    // The final true keeps only certificates that pass validation.
                    var certs = store.Certificates.Find(X509FindType.FindByIssuerDistinguishedName,
                        distinguishedName.Name, true);
                    foreach (var certificate2 in certs)
                    {
                        // Both bounds are strict comparisons, so a certificate is rejected at the
                        // exact instant of its NotBefore or NotAfter.
                        if (certificate2.NotAfter > DateTime.Now && certificate2.NotBefore < DateTime.Now)
                        {
                            if (certificate2.Extensions.OfType<X509EnhancedKeyUsageExtension>().Any(extension =>
                                extension.EnhancedKeyUsages.OfType<System.Security.Cryptography.Oid>().Any(oid =>
                                    oid.Value.Equals("1.3.6.1.5.5.7.3.2"))))
                            {
                                collection.Add(certificate2);
                            }
                        }
                    }
                }

                // With an empty issuer list the loop above added nothing, so every personal
                // certificate is checked here, without the validation filter that Find applied.
                if (e.TrustedAuthorities.Length == 0)
                {
                    foreach (var certificate2 in store.Certificates)
                    {
                        if (certificate2.NotAfter > DateTime.Now && certificate2.NotBefore < DateTime.Now)
                        {
                            if (certificate2.Extensions.OfType<X509EnhancedKeyUsageExtension>().Any(extension =>
                                extension.EnhancedKeyUsages.OfType<System.Security.Cryptography.Oid>().Any(oid =>
                                    oid.Value.Equals("1.3.6.1.5.5.7.3.2"))))
                            {
                                collection.Add(certificate2);
                            }
                        }
                    }
                }

                if (collection.Count > 0)
                {
                    // The selection dialog is owned by the hosting window's handle.
                    var interopHelper = new WindowInteropHelper(this.GetVisualParent<Window>());
                    var handle = interopHelper.EnsureHandle();

                    var collectionRes = X509Certificate2UI.SelectFromCollection(collection,
                        Properties.Resources.LoginCertificateTitle, string.Format(Properties.Resources.LoginCertificateMessageFormat, e.Host),
                        X509SelectionFlag.SingleSelection, handle);

                    // SingleSelection returns at most one certificate; an empty result means the
                    // user cancelled.
                    if (collectionRes.Count == 1)
                    {
                        e.Continue(collectionRes[0], null);
                        return;
                    }
                }
            }
            finally
            {
                store?.Close();
            }

            e.ContinueWithoutCertificate();
        }
        #endregion

        /// <summary>
        /// The event can arrive off the UI thread. When there is no dispatcher,
        /// GetValueOrDefault(true) treats the call as being on the UI thread and runs it directly.
        /// </summary>
        private void WebView_IsReadyChanged(object sender, EventArgs e)
        {
            if (WebView.IsReady)
            {
                if ((Dispatcher?.CheckAccess()).GetValueOrDefault(true))
                {
                    this.ExecuteWebViewReadyCommand();
                }
                else
                {
                    this.Dispatcher.Invoke(this.ExecuteWebViewReadyCommand, DispatcherPriority.Input);
                }
            }
        }

        /// <summary>
        /// If no command is bound yet, the flag holds one execution until a command is assigned. A
        /// bound command whose CanExecute is false is simply skipped and not held.
        /// </summary>
        private void ExecuteWebViewReadyCommand()
        {
            if (WebViewReadyCommand != null)
            {
                if (WebViewReadyCommand.CanExecute(null))
                {
                    WebViewReadyCommand.Execute(null);
                }
            }
            else
            {
                triggerWebViewReadyCommand = true;
            }
        }

        #region Cookies
        /// <summary>
        /// Any encrypted_cookie is removed from outgoing requests. Once a session id has been
        /// captured, a request carrying a different ASP.NET_SessionId has it overwritten; for
        /// example, a stored abc with a captured xyz goes out as xyz.
        /// </summary>
        private void WebView_BeforeRequestLoad(object sender, BeforeRequestLoadEventArgs e)
        {
            const string encryptedCookieKey = "encrypted_cookie";

            if (e.Request.Cookies.AllKeys.Any(key => key.Equals(encryptedCookieKey)))
                e.Request.Cookies.Remove(encryptedCookieKey);

            if (e.Request.Cookies.AllKeys.Contains(AspSessionIdKey) && !string.IsNullOrEmpty(OAuthSessionId))
            {
                if (!e.Request.Cookies[AspSessionIdKey].Value.Equals(OAuthSessionId))
                {
                    e.Request.Cookies[AspSessionIdKey].Value = OAuthSessionId;
                    TracingHelper.WriteIfEnabled("ASP session id does not match.");
                }
            }
        }

        /// <summary>
        /// Only the response for OAuthUrl itself is inspected, and both URLs are unescaped so that
        /// %2F and / compare equal. Testing manageAspSessionId first also keeps a null OAuthUrl out
        /// of UnescapeDataString.
        /// </summary>
        private void WebView_AfterReceiveHeaders(object sender, ResponseEventArgs e)
        {
            if (manageAspSessionId && Uri.UnescapeDataString(OAuthUrl).Equals(Uri.UnescapeDataString(e.Request.Url)))
            {
                if (e.Response.Cookies.AllKeys.Contains(AspSessionIdKey))
                {
                    OAuthSessionId = e.Response.Cookies[AspSessionIdKey].Value;
                    TracingHelper.WriteIfEnabled("ASP session id saved.");
                }
            }
        }
        #endregion

        /// <summary>
        /// Raised again on the UI thread for listeners. Invoke is synchronous, so the engine's
        /// thread waits until they return.
        /// </summary>
        private void WebViewOnLoadFailed(object sender, LoadFailedEventArgs e)
        {
            if ((Dispatcher?.CheckAccess()).GetValueOrDefault(true))
            {
                LoadFailed?.Invoke(sender, e);
            }
            else
            {
                Dispatcher?.Invoke(() => LoadFailed?.Invoke(sender, e));
            }
        }

        /// <summary>
        /// Dispatched in the same way as WebViewOnLoadFailed, so listeners handle e before the
        /// engine carries on.
        /// </summary>
        private void WebViewOnNewWindow(object sender, NewWindowEventArgs e)
        {
            if ((Dispatcher?.CheckAccess()).GetValueOrDefault(true))
            {
                NewWindow?.Invoke(sender, e);
            }
            else
            {
                Dispatcher?.Invoke(() => NewWindow?.Invoke(sender, e));
            }
        }

        /// <summary>
        /// A view built here, after an unload set the field to null, is attached to the parent
        /// window and loaded with Url. The view declared in XAML is only attached, and its page
        /// comes from OnUrlChanged. Without a parent window nothing is attached. A view that is
        /// already created, ready, idle and without a URL raises the ready command again.
        /// </summary>
        private void LoginWebControl_Loaded(object sender, RoutedEventArgs e)
        {
            var webViewCreated = false;

            if (WebView == null)
            {
                CreateVebView();
                webViewCreated = true;
            }

            if (!WebView.IsCreated)
            {
                var windowParent = this.GetVisualParent<Window>();
                if (windowParent != null)
                {
                    var interopHelper = new WindowInteropHelper(windowParent);
                    var handle = interopHelper.EnsureHandle();
                    WebView.Create(handle);

                    if (webViewCreated)
                    {
                        WebView.LoadUrl(Url);
                    }
                }
            }
            else if (WebView.IsReady && !WebView.IsLoading && string.IsNullOrEmpty(WebView.Url))
            {
                if ((Dispatcher?.CheckAccess()).GetValueOrDefault(true))
                {
                    this.ExecuteWebViewReadyCommand();
                }
                else
                {
                    this.Dispatcher.Invoke(this.ExecuteWebViewReadyCommand, DispatcherPriority.Input);
                }
            }
        }

        /// <summary>
        /// Builds a view, registers it for rebuild, hands it to the WebControl host and attaches
        /// the same handlers as the constructor.
        /// </summary>
        private void CreateVebView()
        {
            WebView = new WebView();
            recreateWebViewActions.Add(WebView, RecreateWebView);
            WebControl.WebView = WebView;
            WebView.UrlChanged += WebViewUrlChanged;
            WebView.BeforeNavigate += WebViewBeforeNavigate;
            WebView.LoadCompleted += WebViewLoadCompleted;
            WebView.NewWindow += WebViewOnNewWindow;
            WebView.LoadFailed += WebViewOnLoadFailed;
            WebView.BeforeRequestLoad += WebView_BeforeRequestLoad;
            WebView.AfterReceiveHeaders += WebView_AfterReceiveHeaders;
            WebView.IsReadyChanged += WebView_IsReadyChanged;
            WebView.NeedClientCertificate += WebView_NeedClientCertificate;
        }

        /// <summary>
        /// Replaces the view after a runtime error. The URL is read before disposal, then a fresh
        /// view is built, attached to the parent window and sent back to that URL.
        /// </summary>
        private void RecreateWebView()
        {
            var url = WebView.Url;

            WebView.UrlChanged -= WebViewUrlChanged;
            WebView.BeforeNavigate -= WebViewBeforeNavigate;
            WebView.LoadCompleted -= WebViewLoadCompleted;
            WebView.NewWindow -= WebViewOnNewWindow;
            WebView.LoadFailed -= WebViewOnLoadFailed;
            WebView.BeforeRequestLoad -= WebView_BeforeRequestLoad;
            WebView.IsReadyChanged -= WebView_IsReadyChanged;
            WebView.NeedClientCertificate -= WebView_NeedClientCertificate;

            WebView.Dispose();

            if (recreateWebViewActions.ContainsKey(WebView))
                recreateWebViewActions.Remove(WebView);

            CreateVebView();

            if (!WebView.IsCreated)
            {
                var interopHelper = new WindowInteropHelper(this.GetVisualParent<Window>());
                var handle = interopHelper.EnsureHandle();
                WebView.Create(handle);
            }

            WebView.LoadUrl(url);
        }

        /// <summary>
        /// Keyboard focus moves to the browser host after each completed load.
        /// </summary>
        private void WebViewLoadCompleted(object sender, LoadCompletedEventArgs e)
        {
            WebControl.Focus();
        }

        /// <summary>
        /// Looks up the rebuild action by sender, so an error from a registered view rebuilds that
        /// view, while errors from any other sender are only traced.
        /// </summary>
        private static void Runtime_Exception(object sender, ExceptionEventArgs e)
        {
            if (sender is WebView webView && recreateWebViewActions.TryGetValue(webView, out var recreateWebView))
            {
                recreateWebView.Invoke();
            }
            else
            {
                TracingHelper.WriteIfEnabled(
                    $"EO.Base.Runtime.Exception. Sender type: {sender.GetType().FullName}; Exception: {e.ErrorException}", false);
            }
        }

        public event EventHandler<BeforeNavigateEventArgsWrapper> BeforeNavigate;

        private void WebViewBeforeNavigate(object sender, BeforeNavigateEventArgs e)
        {
            // The engine's arguments are copied into a wrapper before dispatch, and the wrapper is
            // what listeners receive.
            var args = new BeforeNavigateEventArgsWrapper(e)
            {
                OldUrl = e.OldUrl,
                NewUrl = e.NewUrl,
                FrameName = e.FrameName,
                IsMainFrame = e.IsMainFrame,
                IsRedirect = e.IsRedirect,
                Method = e.Method,
                NavigationType = e.NavigationType
            };

            if ((Dispatcher?.CheckAccess()).GetValueOrDefault(true))
            {
                BeforeNavigate?.Invoke(sender, args);
            }
            else
            {
                Dispatcher?.Invoke(() => BeforeNavigate?.Invoke(sender, args));
            }
        }

        public event EventHandler UrlChanged;

        private void WebViewUrlChanged(object sender, EventArgs e)
        {
            if ((Dispatcher?.CheckAccess()).GetValueOrDefault(true))
            {
                UrlChanged?.Invoke(sender, e);
            }
            else
            {
                Dispatcher?.Invoke(() => UrlChanged?.Invoke(sender, e));
            }
        }

        public event EventHandler<NewWindowEventArgs> NewWindow;

        public event EventHandler<LoadFailedEventArgs> LoadFailed;

        /// <summary>
        /// Runs a held-back ready signal when a command is assigned, then clears the flag. Unlike
        /// ExecuteWebViewReadyCommand, it does not check CanExecute.
        /// </summary>
        private static void WebViewReadyCommandChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is ICommand command && d is LoginWebControl control && control.triggerWebViewReadyCommand)
            {
                command.Execute(null);
                control.triggerWebViewReadyCommand = false;
            }
        }

        public ICommand WebViewReadyCommand
        {
            get
            {
                return (ICommand) GetValue(WebViewReadyCommandProperty);
            }

            set
            {
                SetValue(WebViewReadyCommandProperty, value);
            }
        }

        public static readonly DependencyProperty OAuthUrlProperty = DependencyProperty.Register(
            nameof(OAuthUrl),
            typeof(string),
            typeof(LoginWebControl),
            new PropertyMetadata(null, OAuthUrlChangedCallback));

        /// <summary>
        /// Each change resets the captured session id and arms capture when the new URL is
        /// non-empty. A URL such as ...?whr=clear&amp;x=1 sets isWhrClear, and if the runtime is up
        /// and the engine has started, it deletes fedIDAcct cookies for every URL.
        /// </summary>
        private static void OAuthUrlChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is LoginWebControl control)
            {
                control.OAuthSessionId = string.Empty;
                control.manageAspSessionId = !string.IsNullOrEmpty(e.NewValue as string);
                // For a null URL the ?. yields null, the pattern does not match and the else
                // branch runs.
                if ((e.NewValue as string)?.IndexOf(WhrClearParameter, StringComparison.InvariantCultureIgnoreCase) is int index && index >= 0)
                {
                    control.isWhrClear = true;
                    if (!Runtime.HasShutdown && Engine.Default.State == EngineState.Started)
                        Engine.Default.CookieManager.DeleteCookies(null, FedIdKey);
                }
                else
                {
                    control.isWhrClear = false;
                }
            }
        }

        public string OAuthUrl
        {
            get
            {
                return (string) GetValue(OAuthUrlProperty);
            }

            set
            {
                SetValue(OAuthUrlProperty, value);
            }
        }

        public static DependencyProperty UrlProperty =
            DependencyProperty.Register("Url", typeof(string), typeof(LoginWebControl),
                new UIPropertyMetadata(OnUrlChanged));

        public string Url
        {
            get { return (string) this.GetValue(UrlProperty); }
            set { this.SetValue(UrlProperty, value); }
        }

        /// <summary>
        /// With no view this does nothing; LoginWebControl_Loaded then loads Url into a view it
        /// builds itself.
        /// </summary>
        private static void OnUrlChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is LoginWebControl lwc)
                lwc.WebView?.LoadUrl((string) e.NewValue);
        }
    }
}
