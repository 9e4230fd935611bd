/*
 * Builds the client factory over mocked identity, settings and logging, with a container that
 * hands out mocked adapters, then asks for clients for credentials 1 and 10. After the cache for
 * id 1 is cleared, id 1 must get a new client, while id 10 keeps its cached one, whose
 * authorization must never have been set to "not authorized".
 */
using System;
using System.Reflection;
using Moq;
using NLog;
using SimpleInjector;
using Xunit;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;

namespace ZentaNor.Tests.LDService
{
    // Job E3: the signed-in API clients that the synchronization jobs share, cached by credentials.
    public class OperationalDradaZosFactoryTests
    {
        [Fact]
        public void ClearingTheClientsOfOneCredentialsKeepsThoseOfOthers()
        {
            var identityManager = new Mock<IIdentityManager>();
            // Each id gets credentials with that id and the same host, so the two cached clients
            // differ only by id.
            identityManager.Setup(m => m.GetCredentialsById(It.IsAny<int>()))
                .Returns((int id) => new Credentials { Id = id, HostSettings = new HostSettings { HostName = "127.0.0.1" } });
            var settingsManager = new Mock<IServiceSettingsManager>();
            settingsManager.Setup(m => m.GetProxySettings()).Returns(new ProxyModel { ProxyOption = ServiceProxyOptions.NotUseProxy });
            var loggerProvider = Mock.Of<ILoggerProvider>(p => p.Jobs == LogManager.CreateNullLogger());
            // The user agent reads the service's entry assembly and WMI, which the test host lacks.
            typeof(OperationalDradaZosFactory).GetField("userAgent", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new Lazy<string>(() => "valsaLia/1.0"));
            var container = new Container();
            // A registration by delegate is transient, so every resolve gives a new mock adapter
            // and a rebuilt client is never the old object.
            container.Register(() => Mock.Of<IOperationalDradaZoAdapter>());

            using (var factory = new OperationalDradaZosFactory(container, identityManager.Object, settingsManager.Object, loggerProvider))
            {
                var client1 = factory.GetOperationalDradaZoForCredentials(1);
                // Ids 1 and 10 share a leading digit, so clearing keys by prefix would also drop
                // 10.
                var client10 = factory.GetOperationalDradaZoForCredentials(10);

                factory.ClearCachedClients(1);

                Assert.NotSame(client1, factory.GetOperationalDradaZoForCredentials(1));
                Assert.Same(client10, factory.GetOperationalDradaZoForCredentials(10));
                // Mock.Get works here because the client returned is the mock adapter from the
                // container, which lets the test check the call was never made.
                Mock.Get(client10).Verify(c => c.SetAuthorization("not authorized"), Times.Never());
            }
        }
    }
}
