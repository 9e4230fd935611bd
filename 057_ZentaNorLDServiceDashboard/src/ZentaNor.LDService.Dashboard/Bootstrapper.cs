/*
 * Configures the Nancy dashboard. Modules are resolved from the SimpleInjector Container, which
 * must be set before the first request. At startup, the listed status codes are registered with
 * the error page handler. For each request, the Windows principal is read from the OWIN
 * environment; an authenticated one gets its claims from the user identity service and becomes a
 * DashboardUser. Otherwise CurrentUser stays unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Nancy;
using Nancy.Bootstrapper;
using Nancy.Owin;
using Nancy.Security;
using SimpleInjector;
using ZentaNor.LDService.Dashboard.Modules;
using ZentaNor.LDService.Dashboard.Services;

namespace ZentaNor.LDService.Dashboard
{
    /// <summary>
    /// Makes the dashboard's modules from the service's container, and gives each request the Windows user of the request
    /// with the claims the service users and groups grant it.
    /// </summary>
    public class Bootstrapper : DefaultNancyBootstrapper
    {
        private static readonly int[] ErrorPageStatusCodes = { 401, 403, 404, 500 };

        public Container Container { get; protected set; }

        protected override NancyModule GetModule(Type moduleType, NancyContext context)
        {
            // Resolving through the container lets modules receive their constructor dependencies.
            return (NancyModule)Container.GetInstance(moduleType);
        }

        protected override void ApplicationStartup(IPipelines pipelines)
        {
            ErrorsStatusCodeHandler.AddCodes(ErrorPageStatusCodes);
        }

        protected override void RequestStartup(IPipelines pipelines, NancyContext context)
        {
            var principal = GetRequestPrincipal(context);
            if (principal?.Identity == null || !principal.Identity.IsAuthenticated)
            {
                return;
            }

            // ToList runs the claim lookup once, so later checks on the user do not repeat it.
            var claims = Container.GetInstance<IUserIdentityService>().GetPrincipalClaims(principal).ToList();
            context.CurrentUser = new DashboardUser(principal.Identity.Name, claims);
        }

        private static IPrincipal GetRequestPrincipal(NancyContext context)
        {
            // Reads server.User from the OWIN environment that Nancy stores under
            // RequestEnvironmentKey. A missing key or a value that is not an IPrincipal gives
            // null.
            return context.Items.TryGetValue(NancyMiddleware.RequestEnvironmentKey, out var environment) &&
                   ((IDictionary<string, object>)environment).TryGetValue("server.User", out var user)
                ? user as IPrincipal
                : null;
        }

        /// <summary>
        /// Minimal identity holding the Windows account name and the claims computed for this
        /// request.
        /// </summary>
        private sealed class DashboardUser : IUserIdentity
        {
            public DashboardUser(string userName, IEnumerable<string> claims)
            {
                UserName = userName;
                Claims = claims;
            }

            public string UserName { get; }

            public IEnumerable<string> Claims { get; }
        }
    }
}
