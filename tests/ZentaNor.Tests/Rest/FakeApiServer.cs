/*
 * Stands in for the API over real HTTP. The constructor picks a free loopback port, starts an
 * HttpListener on it and runs Serve in the background. Serve records each request's method, raw
 * path and query, headers and full body in Requests, then calls the responder and writes back its
 * status, body and optional redirect location. Tests read Requests after their calls return to
 * check what was sent. Dispose closes the listener, which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ZentaNor.Tests.Rest
{
    // The ZentaNor API as the tests need it: an HttpListener on 127.0.0.1 that records each request and answers it.
    public sealed class FakeApiServer : IDisposable
    {
        public class Request
        {
            public string Method;
            public string PathAndQuery;
            public string Authorization;
            public string ContentType;
            public string Body;
            public NameValueHeaders Headers;
        }

        /// <summary>
        /// Keys are case-insensitive, so a test can look up x-checksum whatever casing the client
        /// sent.
        /// </summary>
        public class NameValueHeaders : Dictionary<string, string>
        {
            public NameValueHeaders() : base(StringComparer.OrdinalIgnoreCase) { }
        }

        public class Response
        {
            public int Status = 200;
            public string Body = "";
            public string Location;

            /// <summary>
            /// Status defaults to 200; the content type is set to application/json by Serve for
            /// every response, not here.
            /// </summary>
            public static Response Json(string body, int status = 200) => new Response { Body = body, Status = status };
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly Func<Request, Response> respond;

        public FakeApiServer(Func<Request, Response> respond)
        {
            this.respond = respond;
            // Binding to port 0 lets the OS pick a free port, which is read back and released so
            // the listener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(Serve);
        }

        public string BaseUrl { get; }

        public List<Request> Requests { get; } = new List<Request>();

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Throws once Dispose closes the listener, and the loop then returns.
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var request = new Request
                {
                    Method = context.Request.HttpMethod,
                    PathAndQuery = context.Request.RawUrl,
                    Authorization = context.Request.Headers["Authorization"],
                    ContentType = context.Request.ContentType,
                    Headers = new NameValueHeaders()
                };
                foreach (string name in context.Request.Headers)
                {
                    request.Headers[name] = context.Request.Headers[name];
                }

                // The body is read in full before the responder runs, so responders can parse it,
                // as the OAuth test's form parsing does.
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    request.Body = reader.ReadToEnd();
                }

                lock (Requests)
                {
                    Requests.Add(request);
                }

                // Runs on the server's background task, not on the test's thread.
                var response = respond(request);
                context.Response.StatusCode = response.Status;
                context.Response.ContentType = "application/json";
                if (response.Location != null)
                {
                    context.Response.RedirectLocation = response.Location;
                }

                // A null body is sent as empty, and the length is set before writing so the
                // response has a fixed Content-Length.
                var body = Encoding.UTF8.GetBytes(response.Body ?? "");
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
