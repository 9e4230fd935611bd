/*
 * Builds the self-hosted OWIN pipeline for the dashboard. HTTP.sys picks an authentication scheme
 * per request. A SimpleInjector async scope is opened around each request. The Hangfire dashboard
 * is added only when the environment enables it, and Nancy comes last. The scope middleware is
 * added first, so Hangfire and Nancy both run inside the scope.
 */
using System;
using System.Net;
using Hangfire;
using Microsoft.Owin;
using Nancy.Owin;
using ZentaNor.LDService.Common.Helpers;
using Owin;
using SimpleInjector;
using SimpleInjector.Lifestyles;
using HttpListener = System.Net.HttpListener;

namespace ZentaNor.LDService.SyncService
{
    public class OwinStartup
    {
        private readonly Container container;

        public OwinStartup(Container container)
        {
            this.container = container;
        }

        public void Configuration(IAppBuilder app)
        {
            var listener = (HttpListener)app.Properties["System.Net.HttpListener"];

            // The selector runs per request before the pipeline. Favicon and /Content/ requests
            // pass anonymously, so static assets load without a Windows login. Every other request
            // needs Integrated Windows Authentication.
            listener.AuthenticationSchemeSelectorDelegate = request =>
            {
                return IsStaticContentRequest(request) ? AuthenticationSchemes.Anonymous : AuthenticationSchemes.IntegratedWindowsAuthentication;
            };

            UseOwinContextInjector(app, container);
            if (EnvironmentHelper.UseHangfireDashboard)
            {
                app.UseHangfireDashboard();
            }
            
            app.UseNancy(
                options =>
                    options.Bootstrapper = new DashboardBootstrapper(container));
        }

        private static bool IsStaticContentRequest(HttpListenerRequest request)
        {
            // RawUrl includes the query string. For example, /favicon.ico?v=1 fails the exact
            // match and needs Windows authentication, while /content/site.css matches the prefix
            // regardless of case.
            return request.RawUrl.Equals("/favicon.ico", StringComparison.OrdinalIgnoreCase) ||
                   request.RawUrl.StartsWith("/Content/", StringComparison.OrdinalIgnoreCase);
        }

        private static void UseOwinContextInjector(IAppBuilder app, Container container)
        {
            app.Use(
                async (context, next) =>
                {
                    // Disposing the scope after next() completes ends every scoped service created
                    // while handling this request.
                    using (AsyncScopedLifestyle.BeginScope(container))
                    {
                        await next();
                    }
                });
        }
    }
}
