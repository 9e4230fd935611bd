// Stand-in for Katana's Microsoft.Owin.Hosting and its HttpListener server: WebApp.Start builds the OWIN pipeline that the
// startup adds to and serves it over System.Net.HttpListener at the URL given, until the returned object is disposed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Owin;

namespace Microsoft.Owin.Hosting
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    /// <summary>
    /// Runs an OWIN pipeline over HttpListener: Start lets the startup add middleware, chains it
    /// ahead of an end that answers 404, and serves each request on its own task until the returned
    /// server is disposed.
    /// </summary>
    public static class WebApp
    {
        public static IDisposable Start(string url, Action<IAppBuilder> startup)
        {
            var prefix = url.EndsWith("/", StringComparison.Ordinal) ? url : url + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);

            var builder = new AppBuilder();
            builder.Properties["System.Net.HttpListener"] = listener;
            startup(builder);

            var basePath = prefix.Substring(prefix.IndexOf('/', prefix.IndexOf("//", StringComparison.Ordinal) + 2)).TrimEnd('/');
            var server = new HttpListenerServer(listener, builder.Build(), basePath);
            listener.Start();
            server.Listen();
            return server;
        }

        private sealed class AppBuilder : IAppBuilder
        {
            private readonly List<Func<AppFunc, AppFunc>> middlewares = new List<Func<AppFunc, AppFunc>>();

            public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>(StringComparer.Ordinal);

            /// <summary>
            /// Takes only a Func&lt;AppFunc, AppFunc&gt; and throws NotSupportedException for
            /// anything else, where Katana also takes middleware types and objects and adapts them.
            /// </summary>
            public IAppBuilder Use(object middleware, params object[] args)
            {
                middlewares.Add(middleware as Func<AppFunc, AppFunc>
                    ?? throw new NotSupportedException("This host takes middleware as Func<AppFunc, AppFunc>."));
                return this;
            }

            // What no middleware answers is not found.
            public AppFunc Build()
            {
                AppFunc app = environment =>
                {
                    environment["owin.ResponseStatusCode"] = 404;
                    return Task.FromResult(0);
                };
                for (var i = middlewares.Count - 1; i >= 0; i--)
                    app = middlewares[i](app);
                return app;
            }
        }
    }

    internal sealed class HttpListenerServer : IDisposable
    {
        private readonly HttpListener listener;
        private readonly AppFunc app;
        private readonly string basePath;

        public HttpListenerServer(HttpListener listener, AppFunc app, string basePath)
        {
            this.listener = listener;
            this.app = app;
            this.basePath = basePath;
        }

        public void Listen() => Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception exception) when (exception is HttpListenerException || exception is ObjectDisposedException || exception is InvalidOperationException)
                {
                    return;
                }

                var _ = Task.Run(() => Serve(context));
            }
        });

        private async Task Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                // The whole request body is read into memory before the pipeline runs, and the
                // response is held in memory until the pipeline ends, where Katana's HttpListener
                // server streams both.
                var requestBody = new MemoryStream();
                request.InputStream.CopyTo(requestBody);
                requestBody.Position = 0;
                var responseBody = new MemoryStream();
                var responseHeaders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
                var path = Uri.UnescapeDataString(request.Url.AbsolutePath);
                // owin.CallCancelled is never cancelled in this stub, where Katana cancels it when
                // the client disconnects.
                var environment = new Dictionary<string, object>(StringComparer.Ordinal)
                {
                    ["owin.Version"] = "1.0",
                    ["owin.CallCancelled"] = CancellationToken.None,
                    ["owin.RequestMethod"] = request.HttpMethod,
                    ["owin.RequestScheme"] = request.Url.Scheme,
                    ["owin.RequestPathBase"] = basePath,
                    ["owin.RequestPath"] = path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) ? path.Substring(basePath.Length) : path,
                    ["owin.RequestQueryString"] = request.Url.Query.TrimStart('?'),
                    ["owin.RequestProtocol"] = "HTTP/" + request.ProtocolVersion,
                    ["owin.RequestHeaders"] = request.Headers.AllKeys.ToDictionary(key => key, key => request.Headers.GetValues(key), StringComparer.OrdinalIgnoreCase),
                    ["owin.RequestBody"] = requestBody,
                    ["owin.ResponseHeaders"] = responseHeaders,
                    ["owin.ResponseBody"] = responseBody,
                    ["server.User"] = context.User,
                    ["server.RemoteIpAddress"] = request.RemoteEndPoint?.Address.ToString(),
                    ["server.RemotePort"] = request.RemoteEndPoint?.Port.ToString(),
                    ["server.LocalIpAddress"] = request.LocalEndPoint?.Address.ToString(),
                    ["server.LocalPort"] = request.LocalEndPoint?.Port.ToString(),
                    ["server.IsLocal"] = request.IsLocal,
                    ["System.Net.HttpListenerContext"] = context,
                };

                await app(environment).ConfigureAwait(false);

                response.StatusCode = environment.TryGetValue("owin.ResponseStatusCode", out var status) ? (int)status : 200;
                if (environment.TryGetValue("owin.ResponseReasonPhrase", out var reason) && reason != null)
                    response.StatusDescription = (string)reason;
                foreach (var header in responseHeaders)
                    AddHeader(response, header.Key, header.Value);
                response.ContentLength64 = responseBody.Length;
                if (request.HttpMethod != "HEAD")
                    responseBody.WriteTo(response.OutputStream);
            }
            catch (Exception exception)
            {
                Trace.TraceError($"{request.HttpMethod} {request.Url}: {exception}");
                try
                {
                    response.StatusCode = 500;
                }
                catch (InvalidOperationException)
                {
                }
            }
            finally
            {
                response.Close();
            }
        }

        private static void AddHeader(HttpListenerResponse response, string name, string[] values)
        {
            switch (name.ToLowerInvariant())
            {
                case "content-length":
                case "transfer-encoding":
                case "keep-alive":
                    return;
                case "content-type":
                    response.ContentType = values.FirstOrDefault();
                    return;
                default:
                    foreach (var value in values)
                        response.Headers.Add(name, value);
                    return;
            }
        }

        public void Dispose()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }
    }
}
