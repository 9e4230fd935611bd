// Stand-in for Nancy: the OWIN entry. NancyMiddleware turns an OWIN request environment into a Nancy request, runs it
// through the bootstrapper's engine and writes the response back into the environment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Nancy.Bootstrapper;

namespace Nancy.Owin
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public class NancyOptions
    {
        public INancyBootstrapper Bootstrapper { get; set; }
    }

    public static class NancyMiddleware
    {
        public const string RequestEnvironmentKey = "OWIN_REQUEST_ENVIRONMENT";

        public static Func<AppFunc, AppFunc> UseNancy(NancyOptions options = null)
        {
            var bootstrapper = options?.Bootstrapper ?? new DefaultNancyBootstrapper();
            bootstrapper.Initialise();
            var engine = bootstrapper.GetEngine();

            // The returned function never calls next, since these options have no pass-through
            // setting like Nancy's PerformPassThrough, so every request ends here, a 404 included.
            return next => environment =>
            {
                var context = engine.HandleRequest(ToRequest(environment), c => c.Items[RequestEnvironmentKey] = environment);
                Write(context.Response, environment);
                return Task.FromResult(0);
            };
        }

        private static Request ToRequest(IDictionary<string, object> environment)
        {
            var headers = (IDictionary<string, string[]>)environment["owin.RequestHeaders"];
            var host = headers.TryGetValue("Host", out var hosts) ? hosts.FirstOrDefault() ?? "localhost" : "localhost";
            var colon = host.LastIndexOf(':');
            var query = (string)environment["owin.RequestQueryString"];
            var url = new Url
            {
                Scheme = (string)environment["owin.RequestScheme"],
                HostName = colon > 0 && !host.EndsWith("]", StringComparison.Ordinal) ? host.Substring(0, colon) : host,
                Port = colon > 0 && int.TryParse(host.Substring(colon + 1), out var port) ? port : (int?)null,
                BasePath = (string)environment["owin.RequestPathBase"],
                Path = (string)environment["owin.RequestPath"],
                Query = string.IsNullOrEmpty(query) ? string.Empty : "?" + query,
            };
            return new Request(
                (string)environment["owin.RequestMethod"],
                url,
                (Stream)environment["owin.RequestBody"],
                headers.ToDictionary(pair => pair.Key, pair => (IEnumerable<string>)pair.Value));
        }

        private static void Write(Response response, IDictionary<string, object> environment)
        {
            var headers = (IDictionary<string, string[]>)environment["owin.ResponseHeaders"];
            environment["owin.ResponseStatusCode"] = (int)response.StatusCode;
            if (response.ReasonPhrase != null)
                environment["owin.ResponseReasonPhrase"] = response.ReasonPhrase;
            foreach (var header in response.Headers)
                headers[header.Key] = new[] { header.Value };
            if (response.ContentType != null)
                headers["Content-Type"] = new[] { response.ContentType };
            if (response.Cookies.Count > 0)
                headers["Set-Cookie"] = response.Cookies.ToArray();
            if ((string)environment["owin.RequestMethod"] != "HEAD")
                response.Contents((Stream)environment["owin.ResponseBody"]);
        }
    }

    public static class NancyContextExtensions
    {
        public static IDictionary<string, object> GetOwinEnvironment(this NancyContext context) =>
            context.Items.TryGetValue(NancyMiddleware.RequestEnvironmentKey, out var environment) ? (IDictionary<string, object>)environment : null;
    }
}
