// Stand-in for EO.WebBrowser (its EO.Base, EO.WebEngine and EO.WebBrowser assemblies, here in one): the embedded Chromium
// engine of the login and preview views. The engine is not rebuilt: nothing is fetched or rendered. A WebView keeps what is
// set on it, LoadUrl sets its Url, Create makes it ready, the cookie store holds what is set, and the events that the engine
// would raise can be raised through the Raise methods. AddLicense keeps the key it is given and checks nothing: nothing here
// counts as licensed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace EO.Base
{
    public static class Runtime
    {
        public static event EventHandler<ExceptionEventArgs> Exception;

        public static bool EnableEOWP { get; set; }
        public static bool HasShutdown { get; private set; }

        public static void Shutdown() => HasShutdown = true;

        public static void Restart() => HasShutdown = false;

        public static void RaiseException(object sender, Exception error) => Exception?.Invoke(sender, new ExceptionEventArgs(error));
    }

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception errorException) => ErrorException = errorException;

        public Exception ErrorException { get; }
    }
}

namespace EO.WebEngine
{
    public enum EngineState { Stopped, Starting, Started }

    public class Engine
    {
        public static Engine Default { get; } = new Engine();

        public event EventHandler<EngineEventArgs> Started;

        public EngineState State { get; private set; } = EngineState.Started;
        public CookieManager CookieManager { get; } = new CookieManager();

        public void Start()
        {
            State = EngineState.Started;
            Started?.Invoke(this, new EngineEventArgs(this));
        }

        public void Stop() => State = EngineState.Stopped;
    }

    public class EngineEventArgs : EventArgs
    {
        public EngineEventArgs(Engine engine) => Engine = engine;

        public Engine Engine { get; }
    }

    public class Cookie
    {
        public Cookie(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
    }

    public class CookieCollection
    {
        private readonly List<Cookie> cookies = new List<Cookie>();

        public string[] AllKeys => cookies.Select(cookie => cookie.Name).ToArray();

        public Cookie this[string name] => Get(name);

        public Cookie Get(string name) => cookies.FirstOrDefault(cookie => cookie.Name == name);

        public void Add(Cookie cookie)
        {
            // A cookie replaces any other with the same name, whatever its Domain and Path; a
            // browser's cookie store keeps cookies of one name apart when their domain or path
            // differ.
            Remove(cookie.Name);
            cookies.Add(cookie);
        }

        public void Remove(string name) => cookies.RemoveAll(cookie => cookie.Name == name);

        internal void Clear() => cookies.Clear();
    }

    /// <summary>The engine's cookie store, kept in memory.</summary>
    public class CookieManager
    {
        private readonly CookieCollection cookies = new CookieCollection();

        public CookieCollection GetCookies(string url, bool includeHttpOnly)
        {
            var copy = new CookieCollection();
            // Gives every cookie held, whatever the url and includeHttpOnly, and the copy holds
            // the same Cookie objects, so setting a Value on one changes the store; the engine
            // gives only the cookies that apply to the url.
            foreach (var name in cookies.AllKeys) copy.Add(cookies.Get(name));
            return copy;
        }

        public void SetCookie(Cookie cookie) => cookies.Add(cookie);

        /// <summary>Deletes the cookies of the name given, or all of them when name is null.</summary>
        public void DeleteCookies(string url, string name)
        {
            // The url is ignored, so a name removes that cookie for every site.
            if (name == null) cookies.Clear();
            else cookies.Remove(name);
        }

        /// <summary>
        /// Does nothing, since nothing here is written to disk.
        /// </summary>
        public void FlushCookieStore() { }
    }
}

namespace EO.WebBrowser
{
    public static class Runtime
    {
        /// <summary>The licence key given; it is not checked here, and nothing treats it as valid.</summary>
        public static string LicenseKey { get; private set; }

        public static void AddLicense(string licenseKey) => LicenseKey = licenseKey;
    }

    public enum ErrorCode { None = 0, OperationAborted = -3 }

    public enum NavigationType { LinkClicked, Typed, FormSubmit, BackForward, Reload, Redirect, Other }

    /// <summary>A browser view; the engine that would show pages in it is not here.</summary>
    public class WebView : IDisposable
    {
        private string url;

        public event EventHandler UrlChanged;
        public event EventHandler IsReadyChanged;
        public event EventHandler IsLoadingChanged;
        public event EventHandler<BeforeNavigateEventArgs> BeforeNavigate;
        public event EventHandler<LoadCompletedEventArgs> LoadCompleted;
        public event EventHandler<LoadFailedEventArgs> LoadFailed;
        public event EventHandler<NewWindowEventArgs> NewWindow;
        public event EventHandler<BeforeRequestLoadEventArgs> BeforeRequestLoad;
        public event EventHandler<ResponseEventArgs> AfterReceiveHeaders;
        public event EventHandler<NeedClientCertificateEventArgs> NeedClientCertificate;

        public bool IsCreated { get; private set; }
        public bool IsReady { get; private set; }
        public bool IsLoading { get; private set; }
        public bool IsDisposed { get; private set; }

        public string Url
        {
            get => url;
            set
            {
                url = value;
                UrlChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Create(IntPtr hwndParent)
        {
            // The view is ready as soon as this returns, and hwndParent is ignored; the engine
            // creates its window under that handle.
            IsCreated = true;
            IsReady = true;
            IsReadyChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only sets Url and raises UrlChanged; no BeforeNavigate, IsLoadingChanged, LoadCompleted
        /// or LoadFailed follows unless the Raise methods are called, whereas the engine raises
        /// them as the page loads.
        /// </summary>
        public void LoadUrl(string url) => Url = url;

        public void Dispose() => IsDisposed = true;

        public void RaiseBeforeNavigate(BeforeNavigateEventArgs e) => BeforeNavigate?.Invoke(this, e);
        public void RaiseLoadCompleted(LoadCompletedEventArgs e) => LoadCompleted?.Invoke(this, e);
        public void RaiseLoadFailed(LoadFailedEventArgs e) => LoadFailed?.Invoke(this, e);
        public void RaiseNewWindow(NewWindowEventArgs e) => NewWindow?.Invoke(this, e);
        public void RaiseBeforeRequestLoad(BeforeRequestLoadEventArgs e) => BeforeRequestLoad?.Invoke(this, e);
        public void RaiseAfterReceiveHeaders(ResponseEventArgs e) => AfterReceiveHeaders?.Invoke(this, e);
        public void RaiseNeedClientCertificate(NeedClientCertificateEventArgs e) => NeedClientCertificate?.Invoke(this, e);

        public void RaiseIsLoadingChanged(bool isLoading)
        {
            IsLoading = isLoading;
            IsLoadingChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>Runs web views on a thread of their own.</summary>
    public class ThreadRunner : IDisposable
    {
        public WebView CreateWebView() => new WebView();

        public void Dispose() { }
    }

    public class BeforeNavigateEventArgs : EventArgs
    {
        public string OldUrl { get; set; }
        public string NewUrl { get; set; }
        public string FrameName { get; set; }
        public bool IsMainFrame { get; set; }
        public bool IsRedirect { get; set; }
        public string Method { get; set; }
        public NavigationType NavigationType { get; set; }
        public bool Cancel { get; set; }
    }

    public class LoadCompletedEventArgs : EventArgs
    {
        public string Url { get; set; }
    }

    public class LoadFailedEventArgs : EventArgs
    {
        public string Url { get; set; }
        public ErrorCode ErrorCode { get; set; }
    }

    public class NewWindowEventArgs : EventArgs
    {
        public string TargetUrl { get; set; }
    }

    public class Request
    {
        public string Url { get; set; }
        public string Method { get; set; }
        public WebEngine.CookieCollection Cookies { get; } = new WebEngine.CookieCollection();
    }

    public class Response
    {
        public int StatusCode { get; set; }
        public WebEngine.CookieCollection Cookies { get; } = new WebEngine.CookieCollection();
    }

    public class BeforeRequestLoadEventArgs : EventArgs
    {
        public BeforeRequestLoadEventArgs(Request request) => Request = request;

        public Request Request { get; }
    }

    public class ResponseEventArgs : EventArgs
    {
        public ResponseEventArgs(Request request, Response response)
        {
            Request = request;
            Response = response;
        }

        public Request Request { get; }
        public Response Response { get; }
    }

    public class NeedClientCertificateEventArgs : EventArgs
    {
        public NeedClientCertificateEventArgs(string host, byte[][] trustedAuthorities)
        {
            Host = host;
            TrustedAuthorities = trustedAuthorities ?? new byte[0][];
        }

        public string Host { get; }
        public byte[][] TrustedAuthorities { get; }
        public X509Certificate2 Certificate { get; private set; }
        public bool Continued { get; private set; }

        public void Continue(X509Certificate2 certificate, X509Certificate2Collection chain)
        {
            // The chain is dropped here; the engine sends it along with the certificate.
            Certificate = certificate;
            Continued = true;
        }

        public void ContinueWithoutCertificate() => Continued = true;
    }

    /// <summary>Serves a request from the application instead of the network.</summary>
    public abstract class ResourceHandler
    {
        public abstract bool Match(Request request);
    }

    /// <summary>A network error met while loading.</summary>
    public class NetErrorEvent
    {
        public ErrorCode ErrorCode { get; set; }
        public string Url { get; set; }
    }
}

namespace EO.WebBrowser.DOM
{
    // Part 007 imports this namespace (the page's DOM); it uses none of its types.
    internal static class NamespaceOfTheDom { }
}
