// Stand-in for Nancy: the request, its URL and headers, the response, its status codes and the context of one request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nancy.Extensions;
using Nancy.Security;
using Nancy.Session;

namespace Nancy
{
    /// <summary>
    /// Models one HTTP exchange. A request built from a method, URL, body and headers parses its
    /// query string, and for a URL-encoded body its form, into case-insensitive dictionaries, and
    /// its Cookie headers into a name map. A response carries a status, headers, cookies and a
    /// delegate that writes its body. Status codes, ints and strings convert implicitly to a
    /// response, and a context ties request and response to route parameters, view data and the
    /// current user.
    /// </summary>
    public enum HttpStatusCode
    {
        /// <summary>
        /// Only these codes are named here, whereas Nancy's HttpStatusCode names many more, such as
        /// 100 Continue.
        /// </summary>
        OK = 200,
        Created = 201,
        Accepted = 202,
        NoContent = 204,
        MovedPermanently = 301,
        Found = 302,
        SeeOther = 303,
        NotModified = 304,
        TemporaryRedirect = 307,
        BadRequest = 400,
        Unauthorized = 401,
        Forbidden = 403,
        NotFound = 404,
        MethodNotAllowed = 405,
        NotAcceptable = 406,
        Conflict = 409,
        UnsupportedMediaType = 415,
        InternalServerError = 500,
        NotImplemented = 501,
        ServiceUnavailable = 503,
    }

    public partial class Url
    {
        public string Scheme { get; set; } = "http";

        public string HostName { get; set; } = "localhost";

        public int? Port { get; set; }

        public string BasePath { get; set; } = string.Empty;

        public string Path { get; set; } = "/";

        /// <summary>The query string, with its leading '?' when there is one.</summary>
        public string Query { get; set; } = string.Empty;

        public string SiteBase => $"{Scheme}://{HostName}{(Port.HasValue ? ":" + Port : string.Empty)}";

        public override string ToString() => SiteBase + BasePath + Path + Query;
    }

    public class RequestHeaders : IEnumerable<KeyValuePair<string, IEnumerable<string>>>
    {
        private readonly Dictionary<string, IEnumerable<string>> headers;

        public RequestHeaders(IDictionary<string, IEnumerable<string>> headers)
        {
            this.headers = new Dictionary<string, IEnumerable<string>>(headers ?? new Dictionary<string, IEnumerable<string>>(), StringComparer.OrdinalIgnoreCase);
        }

        public IEnumerable<string> this[string name] => headers.TryGetValue(name, out var values) ? values : Enumerable.Empty<string>();

        public IEnumerable<string> Keys => headers.Keys;

        public string ContentType => this["Content-Type"].FirstOrDefault();

        public IEnumerator<KeyValuePair<string, IEnumerable<string>>> GetEnumerator() => headers.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Request
    {
        public Request(string method, Url url, Stream body = null, IDictionary<string, IEnumerable<string>> headers = null)
        {
            Method = method;
            Url = url;
            Body = body ?? new MemoryStream();
            Headers = new RequestHeaders(headers);
            Query = Forms.ParseUrlEncoded(url.Query.TrimStart('?'));
            Cookies = Forms.ParseCookies(Headers["Cookie"]);

            var contentType = Headers.ContentType ?? string.Empty;
            // Only URL-encoded bodies fill Form here, whereas Nancy also parses
            // multipart/form-data into Form and Request.Files.
            if (contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                Form = Forms.ParseUrlEncoded(Body.AsString());
            }
            else
            {
                Form = new DynamicDictionary();
            }
        }

        public string Method { get; }

        public Url Url { get; }

        public string Path => Url.Path;

        public dynamic Query { get; }

        public dynamic Form { get; }

        public RequestHeaders Headers { get; }

        public Stream Body { get; }

        public IDictionary<string, string> Cookies { get; }

        public ISession Session { get; set; } = new NullSession();

        private sealed class NullSession : ISession
        {
            public object this[string key]
            {
                get => null;
                set => throw new InvalidOperationException("There is no session outside a request.");
            }

            public void Delete(string key)
            {
            }
        }
    }

    internal static class Forms
    {
        // Repeated names (a multiple select, checkboxes) are joined with ',' as Nancy does.
        public static DynamicDictionary ParseUrlEncoded(string text)
        {
            var result = new DynamicDictionary();
            foreach (var pair in (text ?? string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var index = pair.IndexOf('=');
                var name = Uri.UnescapeDataString((index < 0 ? pair : pair.Substring(0, index)).Replace('+', ' '));
                var value = index < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(index + 1).Replace('+', ' '));
                result[name] = result.ContainsKey(name) ? (string)result[name] + "," + value : value;
            }

            return result;
        }

        public static IDictionary<string, string> ParseCookies(IEnumerable<string> headers)
        {
            var cookies = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var part in headers.SelectMany(header => header.Split(';')))
            {
                var index = part.IndexOf('=');
                if (index > 0)
                    cookies[part.Substring(0, index).Trim()] = Uri.UnescapeDataString(part.Substring(index + 1).Trim());
            }

            return cookies;
        }
    }

    public class Response
    {
        public static readonly Action<Stream> NoBody = stream => { };

        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;

        public string ReasonPhrase { get; set; }

        public string ContentType { get; set; } = "text/html";

        public IDictionary<string, string> Headers { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Set-Cookie values.</summary>
        public IList<string> Cookies { get; } = new List<string>();

        public Action<Stream> Contents { get; set; } = NoBody;

        public static implicit operator Response(HttpStatusCode statusCode) => new Response { StatusCode = statusCode };

        public static implicit operator Response(int statusCode) => new Response { StatusCode = (HttpStatusCode)statusCode };

        public static implicit operator Response(string contents) => new Responses.TextResponse(contents, "text/html");
    }

    public class NancyContext
    {
        public Request Request { get; set; }

        public Response Response { get; set; }

        public IUserIdentity CurrentUser { get; set; }

        public dynamic Parameters { get; set; } = new DynamicDictionary();

        public dynamic ViewBag { get; } = new DynamicDictionary();

        public IDictionary<string, object> Items { get; } = new Dictionary<string, object>();

        /// <summary>The module that handles this request, once the route is known (views are looked up beside its name).</summary>
        internal NancyModule Module { get; set; }
    }
}
