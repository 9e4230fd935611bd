/*
 * Tests for the dashboard web host. One test starts the service's OWIN startup on a loopback port
 * and checks that an anonymous request to the root gets 401 with the sign-in text. Two tests run
 * the Nancy pipeline in memory through a hand-built OWIN environment. They check that an
 * administrator's form POST or DELETE sent without the NCSRF token gets 403 and never reaches the
 * storage adapter. Both kinds of test build their container with DashboardContainer. It registers
 * the modules from the bootstrapper's private GetModules and fills each interface their
 * constructors need with a given mock or a target-less proxy.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Text;
using Castle.DynamicProxy;
using Microsoft.Owin.Hosting;
using Moq;
using Nancy.Bootstrapper;
using Nancy.Owin;
using SimpleInjector;
using SimpleInjector.Lifestyles;
using Xunit;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Dashboard.Services.Adapters;
using ZentaNor.LDService.SyncService;

namespace ZentaNor.Tests.LDService
{
    // Job E4: the dashboard's Nancy modules hosted by the service's OWIN startup, on 127.0.0.1.
    public class DashboardHostTests
    {
        /// <summary>
        /// One generator is shared by every DashboardContainer call, so Castle can reuse the proxy
        /// types it has already built for an interface instead of generating them again in each
        /// test.
        /// </summary>
        private static readonly ProxyGenerator proxies = new ProxyGenerator();

        [Fact]
        public void HomeRouteAsksAnUnknownCallerToSignInWithTheErrorPage()
        {
            // No services are given here, so every interface, IUserIdentityService included, is
            // backed by a target-less proxy.
            var container = DashboardContainer();

            // FreePort supplies a port the OS had free a moment ago, so the test does not depend
            // on a fixed port being open.
            var url = $"http://127.0.0.1:{FreePort()}/";
            // Disposing the handle returned by WebApp.Start shuts the listener down when the test
            // ends.
            using (WebApp.Start(url, new OwinStartup(container).Configuration))
            using (var client = new WebClient())
            {
                // WebClient throws WebException for a non-success status, and the HttpWebResponse
                // carrying the status and the error page stays on the exception.
                var error = Assert.Throws<WebException>(() => client.DownloadString(url));
                var response = (HttpWebResponse)error.Response;
                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
                using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                {
                    Assert.Contains("Sign in with a Windows account.", reader.ReadToEnd());
                }
            }
        }

        [Fact]
        public void CabinetSettingsPostedWithoutThePageTokenAreNotSaved()
        {
            var identities = new Mock<IUserIdentityService>();
            // Any principal gets both claims, so the only thing the request lacks is the page
            // token.
            identities.Setup(i => i.GetPrincipalClaims(It.IsAny<IPrincipal>())).Returns(new[] { "ViewClaim", "AdminClaim" });
            var storage = new Mock<IStorageServiceAdapter>();
            // UseNancy returns a function of the next OWIN step; passing null makes Nancy the last
            // step, and the app is called directly with a dictionary instead of through a server.
            var app = NancyMiddleware.UseNancy(new NancyOptions { Bootstrapper = new DashboardBootstrapper(DashboardContainer(identities.Object, storage.Object)) })(null);

            // The cabinets page's form as a browser posts it, but without the page's NCSRF token.
            var environment = AdministratorSends(app, "POST", "/settings/cabinets/NG-CAB1", "UseGlobalStorageLocation=true&UseGlobalFilter=true");

            // The Verify after the 403 shows the request was stopped before the module called
            // UpdateCabinet.
            Assert.Equal(403, environment["owin.ResponseStatusCode"]);
            storage.Verify(s => s.UpdateCabinet(It.IsAny<string>(), It.IsAny<bool>(), It.IsAny<string>(), It.IsAny<bool>(),
                It.IsAny<FilterModel>(), It.IsAny<string>()), Times.Never());
        }

        [Fact]
        public void ACabinetIsNotRemovedByARequestWithoutThePageToken()
        {
            var identities = new Mock<IUserIdentityService>();
            identities.Setup(i => i.GetPrincipalClaims(It.IsAny<IPrincipal>())).Returns(new[] { "ViewClaim", "AdminClaim" });
            var storage = new Mock<IStorageServiceAdapter>();
            var app = NancyMiddleware.UseNancy(new NancyOptions { Bootstrapper = new DashboardBootstrapper(DashboardContainer(identities.Object, storage.Object)) })(null);

            // The same check for the DELETE route, with a form that asks for the cabinet's content
            // to be removed too.
            var environment = AdministratorSends(app, "DELETE", "/settings/cabinets/NG-CAB1", "RemoveContent=true");

            Assert.Equal(403, environment["owin.ResponseStatusCode"]);
            storage.Verify(s => s.RemoveCabinet(It.IsAny<string>(), It.IsAny<bool>(), It.IsAny<string>()), Times.Never());
        }

        // A form request of a signed-in administrator's browser, without the NCSRF cookie and token.
        private static IDictionary<string, object> AdministratorSends(System.Func<IDictionary<string, object>, System.Threading.Tasks.Task> app, string method, string path, string form)
        {
            // Only the OWIN keys the pipeline reads are present; server.User is a GenericPrincipal
            // with no roles, and its claims come from the mocked identity service.
            var environment = new Dictionary<string, object>
            {
                ["owin.RequestMethod"] = method,
                ["owin.RequestScheme"] = "http",
                ["owin.RequestPathBase"] = string.Empty,
                ["owin.RequestPath"] = path,
                ["owin.RequestQueryString"] = string.Empty,
                ["owin.RequestHeaders"] = new Dictionary<string, string[]> { ["Content-Type"] = new[] { "application/x-www-form-urlencoded" } },
                ["owin.RequestBody"] = new MemoryStream(Encoding.UTF8.GetBytes(form)),
                ["owin.ResponseHeaders"] = new Dictionary<string, string[]>(),
                ["owin.ResponseBody"] = new MemoryStream(),
                ["server.User"] = new GenericPrincipal(new GenericIdentity("admin"), null),
            };
            // Blocks until the pipeline finishes, because Nancy writes the response status and
            // headers into this same dictionary, which is why it is returned.
            app(environment).Wait();
            return environment;
        }

        // The modules as SynchronizationManager registers them; the services behind them read the database, which does not
        // run here: those not given answer nothing.
        private static Container DashboardContainer(params object[] services)
        {
            var container = new Container();
            // Scoped registrations need a default scoped lifestyle, and an async scope follows a
            // request across awaits.
            container.Options.DefaultScopedLifestyle = new AsyncScopedLifestyle();
            container.RegisterInstance(LoggerProvider.Default);
            // GetModules is private and static, so it is read by reflection to register exactly
            // the modules the bootstrapper uses.
            var modules = ((IEnumerable<ModuleRegistration>)typeof(DashboardBootstrapper)
                .GetMethod("GetModules", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null)).ToList();
            foreach (var module in modules)
            {
                container.Register(module.ModuleType);
            }

            // Takes every interface parameter of every module constructor, plus
            // IUserIdentityService. It skips ILoggerProvider, which is registered above, and
            // removes duplicates, because SimpleInjector by default rejects a second registration
            // of the same type.
            foreach (var service in modules.SelectMany(m => m.ModuleType.GetConstructors()).SelectMany(c => c.GetParameters())
                         .Select(p => p.ParameterType).Append(typeof(IUserIdentityService))
                         .Where(t => t.IsInterface && t != typeof(ILoggerProvider)).Distinct())
            {
                // The first given object that implements the interface wins. For example, the
                // storage mock fills IStorageServiceAdapter, and any interface without one gets a
                // target-less Castle proxy.
                container.RegisterInstance(service, services.FirstOrDefault(service.IsInstanceOfType) ?? proxies.CreateInterfaceProxyWithoutTarget(service));
            }

            return container;
        }

        private static int FreePort()
        {
            // Port 0 makes the OS pick a free port, which is read back from the endpoint; the
            // listener is then stopped so WebApp can bind the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
