// Stand-in for the OWIN part of Hangfire.Core (net46 assets): app.UseHangfireDashboard() answers requests under
// /hangfire with Hangfire's own dashboard dispatchers, after the dashboard's authorization filters allow the request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Hangfire.Dashboard;
using Owin;

namespace Hangfire
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public static class AppBuilderExtensions
    {
        /// <summary>
        /// A null builder fails here with a NullReferenceException. JobStorage.Current is read on
        /// each dashboard request, not when the dashboard is set up, so a missing storage shows
        /// only at the first request. Hangfire itself checks these arguments with
        /// ArgumentNullException and takes JobStorage.Current at setup.
        /// </summary>
        public static IAppBuilder UseHangfireDashboard(this IAppBuilder builder, string pathMatch = "/hangfire", DashboardOptions options = null, JobStorage storage = null)
        {
            options = options ?? new DashboardOptions();
            return builder.Use(new Func<AppFunc, AppFunc>(next => async environment =>
            {
                var path = (string)environment["owin.RequestPath"];
                if (!path.StartsWith(pathMatch, StringComparison.OrdinalIgnoreCase) || (path.Length > pathMatch.Length && path[pathMatch.Length] != '/'))
                {
                    await next(environment);
                    return;
                }

                var context = new OwinDashboardContext(storage ?? JobStorage.Current, options, environment, pathMatch);
                var dispatcher = DashboardRoutes.Routes.FindDispatcher(context.Request.Path);
                if (dispatcher == null)
                {
                    await next(environment);
                    return;
                }

                foreach (var filter in options.Authorization)
                {
                    if (!filter.Authorize(context))
                    {
                        // A refusing filter in either loop always gives 401 with an empty body
                        // here. Hangfire's OWIN middleware answers 403 instead when the request's
                        // user is already authenticated.
                        environment["owin.ResponseStatusCode"] = 401;
                        return;
                    }
                }

                foreach (var filter in options.AsyncAuthorization)
                {
                    if (!await filter.AuthorizeAsync(context))
                    {
                        environment["owin.ResponseStatusCode"] = 401;
                        return;
                    }
                }

                context.UriMatch = dispatcher.Item2;
                await dispatcher.Item1.Dispatch(context);
            }));
        }

        private sealed class OwinDashboardContext : DashboardContext
        {
            public OwinDashboardContext(JobStorage storage, DashboardOptions options, IDictionary<string, object> environment, string pathMatch)
                : base(storage, options)
            {
                Request = new OwinDashboardRequest(environment, pathMatch);
                Response = new OwinDashboardResponse(environment);
            }
        }

        private sealed class OwinDashboardRequest : DashboardRequest
        {
            private readonly IDictionary<string, object> environment;
            private readonly string pathMatch;
            private Dictionary<string, List<string>> form;

            public OwinDashboardRequest(IDictionary<string, object> environment, string pathMatch)
            {
                this.environment = environment;
                this.pathMatch = pathMatch;
            }

            public override string Method => (string)environment["owin.RequestMethod"];

            public override string Path
            {
                get
                {
                    var path = ((string)environment["owin.RequestPath"]).Substring(pathMatch.Length);
                    return path.Length == 0 ? "/" : path;
                }
            }

            public override string PathBase => (string)environment["owin.RequestPathBase"] + pathMatch;

            public override string LocalIpAddress => environment.TryGetValue("server.LocalIpAddress", out var address) ? (string)address : null;

            public override string RemoteIpAddress => environment.TryGetValue("server.RemoteIpAddress", out var address) ? (string)address : null;

            public override string GetQuery(string key) => Values((string)environment["owin.RequestQueryString"], key)?.FirstOrDefault();

            public override Task<IList<string>> GetFormValuesAsync(string key)
            {
                if (form == null)
                {
                    var reader = new StreamReader((Stream)environment["owin.RequestBody"], Encoding.UTF8);
                    form = Parse(reader.ReadToEnd());
                }

                return Task.FromResult<IList<string>>(form.TryGetValue(key, out var values) ? values : new List<string>());
            }

            private static List<string> Values(string text, string key) => Parse(text).TryGetValue(key, out var values) ? values : null;

            private static Dictionary<string, List<string>> Parse(string text)
            {
                var result = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                foreach (var pair in (text ?? string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var parts = pair.Split(new[] { '=' }, 2);
                    var name = Uri.UnescapeDataString(parts[0].Replace('+', ' '));
                    if (!result.TryGetValue(name, out var values))
                        result[name] = values = new List<string>();
                    values.Add(parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : string.Empty);
                }

                return result;
            }
        }

        private sealed class OwinDashboardResponse : DashboardResponse
        {
            private readonly IDictionary<string, object> environment;

            public OwinDashboardResponse(IDictionary<string, object> environment) => this.environment = environment;

            private IDictionary<string, string[]> Headers => (IDictionary<string, string[]>)environment["owin.ResponseHeaders"];

            public override string ContentType
            {
                get => Headers.TryGetValue("Content-Type", out var values) ? values.FirstOrDefault() : null;
                set => Headers["Content-Type"] = new[] { value };
            }

            public override int StatusCode
            {
                get => environment.TryGetValue("owin.ResponseStatusCode", out var status) ? (int)status : 200;
                set => environment["owin.ResponseStatusCode"] = value;
            }

            public override Stream Body => (Stream)environment["owin.ResponseBody"];

            public override void SetExpire(DateTimeOffset? value) => Headers["Expires"] = new[] { value?.ToString("r") ?? "-1" };

            public override Task WriteAsync(string text)
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                return Body.WriteAsync(bytes, 0, bytes.Length);
            }
        }
    }
}
