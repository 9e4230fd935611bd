/*
 * Checks the LorsaZa application side without a named-pipe client. The service is resolved from a
 * Unity container extended with ServiceModule, with every store registered as an instance, and it
 * must keep an OutlookItemState through its store and return it. LorsaZaOperationalDradaZoCreator
 * must refuse while no one is signed in, then, once a sign-in is present, initialize the one
 * client from the container and return that client again on later calls.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Moq;
using Unity;
using Xunit;
using ZentaNor.LorsaZa.Application.Authentification;
using ZentaNor.LorsaZa.Application.NdPlatformApi;
using ZentaNor.LorsaZa.Application.Service;
using ZentaNor.LorsaZa.Common.Enums;
using ZentaNor.LorsaZa.Common.Interfaces;
using IExceptionLogger = ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger;
using ZentaNor.LorsaZa.Common.Models.DbCollections;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Tests.Outlook
{
    // Job C2, the LorsaZa application's side. Mono's WCF has no named-pipe (duplex session) client, so the add-in's calls
    // are made on the service as the application's container builds it; its store is held in memory here.
    public class LorsaZaServiceTests
    {
        [Fact]
        public async Task TheApplicationsServiceKeepsTheOutlookItemStatesTheAddInSends()
        {
            // The store mock keeps the last state written in stored and answers reads for this id
            // from it.
            var id = Guid.NewGuid();
            OutlookItemState stored = null;
            var store = new Mock<IOutlookItemsStateCollectionProvider>();
            store.Setup(s => s.AddOrUpdateOutlookItemStateAsync(It.IsAny<OutlookItemState>()))
                .Callback<OutlookItemState>(state => stored = state).ReturnsAsync(true);
            // The lambda is evaluated on each call, so the read returns whatever was stored by
            // then and not the null held at setup.
            store.Setup(s => s.GetOutlookItemStateByIdAsync(id)).ReturnsAsync(() => stored);
            // ServiceModule is added before the registrations, and the instances registered
            // afterwards answer the service's dependencies.
            var container = new UnityContainer().AddExtension(new ServiceModule());
            // Every dependency is registered as an instance; only the item state store has any
            // behavior.
            foreach (var registration in new Action<IUnityContainer>[]
                     {
                         c => c.RegisterInstance(store.Object), c => c.RegisterInstance(Mock.Of<ILorsaZaServiceAdapter>()),
                         c => c.RegisterInstance(Mock.Of<INdPlatformApiProvider>()), c => c.RegisterInstance(Mock.Of<IFilingDataCollectionProvider>()),
                         c => c.RegisterInstance(Mock.Of<IFilingDataHistoryCollectionProvider>()), c => c.RegisterInstance(Mock.Of<IUserSettingsCollectionProvider>()),
                         c => c.RegisterInstance(Mock.Of<IPinnedLocationService>()), c => c.RegisterInstance(Mock.Of<IUpdateApiProvider>()),
                         c => c.RegisterInstance(Mock.Of<IEmailExtractCollectionProvider>()), c => c.RegisterInstance(Mock.Of<IFilingExclusionSendingItemCollectionProvider>())
                     })
            {
                registration(container);
            }

            var service = container.Resolve<ILorsaZaCommunicationService>();

            // The state is a JSON array text, and the inspector flag is set, so the round trip is
            // checked on both fields.
            Assert.True(await service.AddOrUpdateOutlookItemStateAsync(new OutlookItemState { Id = id, State = "[\"Subject\"]", IsInspectorItem = true }));
            var answered = await service.GetOutlookItemStateByIdAsync(id);
            Assert.Equal("[\"Subject\"]", answered.State);
            Assert.True(answered.IsInspectorItem);
        }

        [Fact]
        public void TheRestClientIsMadeOnlyForASignedInUserAndKeptWhileTheSignInStays()
        {
            // Read again on each GetAuthenticationInformation call, so assigning signIn later
            // changes what the creator sees.
            AuthenticationInformation signIn = null;
            var authentication = new Mock<IAuthenticationProvider>();
            authentication.Setup(a => a.GetAuthenticationInformation()).Returns(() => signIn);
            var dradaZo = new Mock<IOperationalDradaZo>();
            // The one client instance the creator resolves, so a test can compare the result by
            // reference.
            var container = new UnityContainer().RegisterInstance(dradaZo.Object);
            // The proxy settings provider always returns the same empty ProxySettings; logger and
            // request helper have no setups.
            var creator = new LorsaZaOperationalDradaZoCreator(container, authentication.Object,
                Mock.Of<IProxySettingsProvider>(p => p.GetProxySettings() == new ProxySettings()), Mock.Of<IExceptionLogger>(), Mock.Of<IRequestHelper>());

            // No sign-in yet: the result is Unauthorized with HTTP status 401.
            var refused = creator.CreateDradaZo();
            Assert.Equal(RequestResultStatus.Unauthorized, refused.Status);
            Assert.Equal((int)HttpStatusCode.Unauthorized, refused.StatusCode);

            // Signing in with a token and host name lets the next call create the client.
            signIn = new AuthenticationInformation { AccessToken = "token-1", HostName = "localhost" };
            var made = creator.CreateDradaZo();
            Assert.Equal(RequestResultStatus.Success, made.Status);
            Assert.Same(dradaZo.Object, made.Data);
            // A second call while still signed in returns the same client.
            Assert.Same(made.Data, creator.CreateDradaZo().Data);
            // Initialize ran once across both successful calls, with the token, host, the "ndMail
            // client" name and the flags shown.
            dradaZo.Verify(d => d.Initialize("token-1", "localhost", It.IsAny<ProxySettings>(), It.IsAny<bool>(), It.IsAny<System.Net.CookieContainer>(), "ndMail client", false, true), Times.Once);
        }
    }
}
