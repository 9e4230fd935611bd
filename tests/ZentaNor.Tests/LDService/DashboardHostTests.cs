using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using Castle.DynamicProxy;
using Microsoft.Owin.Hosting;
using Nancy.Bootstrapper;
using SimpleInjector;
using SimpleInjector.Lifestyles;
using Xunit;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.SyncService;

namespace ZentaNor.Tests.LDService
{
    // Job E4: the dashboard's Nancy modules hosted by the service's OWIN startup, on 127.0.0.1.
    public class DashboardHostTests
    {
        private static readonly ProxyGenerator proxies = new ProxyGenerator();

        [Fact]
        public void HomeRouteAsksAnUnknownCallerToSignInWithTheErrorPage()
        {
            var container = new Container();
            container.Options.DefaultScopedLifestyle = new AsyncScopedLifestyle();
            container.RegisterInstance(LoggerProvider.Default);
            // As SynchronizationManager registers them.
            var modules = ((IEnumerable<ModuleRegistration>)typeof(DashboardBootstrapper)
                .GetMethod("GetModules", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null)).ToList();
            foreach (var module in modules)
            {
                container.Register(module.ModuleType);
            }

            // The services behind the modules read the database, which does not run here: they answer nothing.
            foreach (var service in modules.SelectMany(m => m.ModuleType.GetConstructors()).SelectMany(c => c.GetParameters())
                         .Select(p => p.ParameterType).Where(t => t.IsInterface && t != typeof(ILoggerProvider)).Distinct())
            {
                container.RegisterInstance(service, proxies.CreateInterfaceProxyWithoutTarget(service));
            }

            var url = $"http://127.0.0.1:{FreePort()}/";
            using (WebApp.Start(url, new OwinStartup(container).Configuration))
            using (var client = new WebClient())
            {
                var error = Assert.Throws<WebException>(() => client.DownloadString(url));
                var response = (HttpWebResponse)error.Response;
                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
                using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                {
                    Assert.Contains("Sign in with a Windows account.", reader.ReadToEnd());
                }
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
