using System;
using System.Linq;
using System.Reactive;
using System.Text;
using System.Web;
using Moq;
using Xunit;
using ZentaNor.Client.BusinessLogic.ComImplementations;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Infrastructure;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Dal;
using ZentaNor.Client.Extensibility;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Infrastructure;
using ZentaNor.Tests.ClientCore;
using ZentaNor.Tests.ClientHost;
using ZentaNor.Tests.Rest;
using AuthenticationAdapter = ZentaNor.Client.BusinessLogic.AuthenticationAdapter;
using OAuthUtilities = ZentaNor.Client.BusinessLogic.OAuthUtilities;
using Settings = ZentaNor.Client.Common.Properties.Settings;

namespace ZentaNor.Tests.Com
{
    [Collection(LocalDatabase.Collection)]
    public class AuthorizationContextTests
    {
        // Job A11 (auth context): an outside application signs in synchronously through the COM class AuthorizationContext2,
        // its 041 implementation and the 016 proxy (their decorators from the COM services' container that the start builds).
        // Its access token has run out, so the client renews it on the server with the stored refresh token, keeps it once the
        // server names the signed-in user as the token's owner, and answers without a login dialog; the context then counts
        // the application as authenticated.
        [Fact]
        public void SynchronousLoginRenewsTheApplicationsTokenOnTheServerWithoutTheLoginDialog()
        {
            using (var server = new FakeApiServer(request => request.PathAndQuery == "/v1/OAuth"
                ? FakeApiServer.Response.Json("{\"access_token\":\"access-2\",\"refresh_token\":\"refresh-2\",\"expires_in\":3600}")
                : FakeApiServer.Response.Json("{\"id\":\"user-1\",\"displayName\":\"Ann\"}")))
            using (var host = new ClientCore.ClientHost(server))
            {
                ClientStartTests.BuildExtensibilityContainer(host.Container);
                var settings = Settings.Default;
                settings.StoreRefreshToken = true;
                var storage = new AuthenticationStorageAdapter(host.Container, LocalDatabase.CreateCryptographer(), settings);
                storage.SaveTokens(new NdRefreshTokenResponse { AccessToken = "access-1", RefreshToken = "refresh-1", ExpiresIn = 0 }, "app-1");
                var logger = new RecordingExceptionLogger();
                var locker = new OAuthLocker();
                var hosts = new HostInfoCollection { new HostInfo { Name = "zentanor.test", ClientId = "client-1", ClientSecret = "secret-1", IsInternal = "false" } };
                var oAuthUtilities = new OAuthUtilities(new HostSettingsProvider(settings, settings, hosts), settings,
                    new RestApi(new TestClientData(server.BaseUrl)).OAuth, storage, logger, new EventStream(), locker);
                var userAdapter = new Mock<IUserAdapter>();
                userAdapter.Setup(adapter => adapter.GetCurrentUserId()).Returns(OperationResult.Successful("user-1"));
                userAdapter.Setup(adapter => adapter.GetCurrentUserInfo()).Returns(OperationResult.Successful(new UserInfo { Id = "user-1", DisplayName = "Ann" }));
                var authentication = new AuthenticationAdapter(oAuthUtilities, storage, userAdapter.Object, Mock.Of<IEchoingProcess>(), logger,
                    new TestClientData(server.BaseUrl), locker);
                var loginProvider = new Mock<IRequestLoginProvider>();
                var taskFactory = Mock.Of<ITaskFactoryHelper>();
                // The dialog factory and the message provider name WPF types, which Mono has not: the login dialog is not reached.
                var proxy = new AuthorizationContext2Proxy(null, Mock.Of<IEchoingServiceAdapter>(), logger,
                    loginProvider.Object, authentication, new EventStream(), new ExtensibilityEventStream(), taskFactory,
                    new AsyncEventHelper(taskFactory, logger), Mock.Of<IHostSettingsProvider>(), Mock.Of<IOfflineModeManager>(),
                    null, Mock.Of<IInternetConnectionAdapter>(), locker, userAdapter.Object);
                var impl = new AuthorizationContext2Impl(proxy, proxy);
                var authorizationContext = new AuthorizationContext2(impl, impl);

                var result = authorizationContext.LoginSynchronously("Outside app", "app-1", "app-secret");

                Assert.Equal((int)ExtensibilityResult.Successful, result.Result);
                Assert.Equal("access-2", result.AccessToken);
                Assert.Equal("user-1", result.LoginId);
                var renewal = server.Requests.First();
                var form = HttpUtility.ParseQueryString(renewal.Body);
                Assert.Equal("refresh_token", form["grant_type"]);
                Assert.Equal("refresh-1", form["refresh_token"]);
                Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("app-1:app-secret")), renewal.Authorization);
                Assert.Equal("Bearer access-2", server.Requests[1].Authorization);
                Assert.True(((IAuthorizationContext)authorizationContext).IsAuthenticated);
                loginProvider.VerifyNoOtherCalls();
                Assert.Empty(logger.Logged);
            }
        }

        // Job A11 (auth context): a value that was never stored in the context reads as its type's default.
        [Fact]
        public void AValueNeverStoredReadsAsItsTypesDefault()
        {
            var proxy = new AuthorizationContextProxy(null, null, new RecordingExceptionLogger(), null, null, new EventStream(), new ExtensibilityEventStream(), null, null, null,
                null, null, null, null);

            Assert.Equal(0, proxy.GetValue<int>("attempts"));
        }
    }
}
