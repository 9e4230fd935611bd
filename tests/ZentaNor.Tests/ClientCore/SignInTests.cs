/*
 * Tests OAuth sign-in at two levels. The first test wires OAuthUtilities by hand to a fake token
 * endpoint and checks the code exchange and the encrypted storage. It then checks the refresh that
 * GetActualTokens makes with the stored token. The second test goes through the host's
 * IAuthenticationAdapter: asking for the user name before and after Authenticate, with each call
 * on a task with a time limit so a blocked call fails instead of hanging.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Web;
using Xunit;
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Dal;
using ZentaNor.Rest.Infrastructure;
using ZentaNor.Tests.Rest;
using Settings = ZentaNor.Client.Common.Properties.Settings;

namespace ZentaNor.Tests.ClientCore
{
    /// <summary>
    /// Shares the LocalDatabase collection, so it runs apart from the other tests that use the
    /// database.
    /// </summary>
    [Collection(LocalDatabase.Collection)]
    public class SignInTests
    {
        // Job A2: the code of the browser's redirect is exchanged for tokens, the tokens are kept in the local database
        // (the refresh token encrypted), and the actual tokens are renewed with the stored refresh token.
        [Fact]
        public void CodeFromRedirectIsExchangedStoredAndRenewedWithTheStoredRefreshToken()
        {
            using (var database = new LocalDatabase())
            using (var server = new FakeApiServer(request =>
            {
                // Answers by grant type: an authorization_code grant gets access-1/refresh-1, and
                // any other grant gets access-2/refresh-2. This tells the exchange apart from a
                // refresh.
                var form = HttpUtility.ParseQueryString(request.Body);
                return form["grant_type"] == "authorization_code"
                    ? FakeApiServer.Response.Json("{\"access_token\":\"access-1\",\"refresh_token\":\"refresh-1\",\"expires_in\":3600}")
                    : FakeApiServer.Response.Json("{\"access_token\":\"access-2\",\"refresh_token\":\"refresh-2\",\"expires_in\":3600}");
            }))
            {
                // The test writes the host and StoreRefreshToken into the default settings object,
                // which the storage and OAuthUtilities below read.
                var settings = Settings.Default;
                settings.Host = "zentanor.test";
                settings.StoreRefreshToken = true;
                // The host entry is named after settings.Host and carries the client id that the
                // asserts and the storage key use.
                var hosts = new HostInfoCollection { new HostInfo { Name = "zentanor.test", ClientId = "client-1", ClientSecret = "secret-1", IsInternal = "false" } };
                var storage = new AuthenticationStorageAdapter(database.Container, LocalDatabase.CreateCryptographer(), settings);
                // RestApi is pointed at the fake server's base URL, so the token requests reach
                // the handler above.
                var oAuthUtilities = new OAuthUtilities(new HostSettingsProvider(settings, settings, hosts), settings,
                    new RestApi(new TestClientData(server.BaseUrl)).OAuth, storage, new RecordingExceptionLogger(), new EventStream(), new OAuthLocker());

                var configuration = oAuthUtilities.GetAuthenticationConfiguration();
                Assert.StartsWith("https://zentanor.test/neWeb2/OAuth.aspx?", configuration.OAuthUri.AbsoluteUri);
                Assert.Contains("client_id=client-1", configuration.OAuthUri.Query);

                // Builds the redirect as the browser would send it, with the code and the
                // configuration's own state value.
                var tokens = oAuthUtilities.ObtainAccessToken(new Uri(configuration.ValidRedirectUriString + "?code=code-1&state=" + configuration.StateValue));
                Assert.Equal("access-1", tokens.AccessToken);
                // Single requires that the exchange is the only request made so far.
                var exchange = HttpUtility.ParseQueryString(server.Requests.Single().Body);
                Assert.Equal("code-1", exchange["code"]);
                Assert.Equal("https://localhost/", exchange["redirect_uri"]);

                storage.SaveTokens(tokens, "client-1");
                using (var unitOfWork = database.Container.Resolve<IUnitOfWork>())
                {
                    var stored = unitOfWork.AuthenticationDataRepository.GetById("client-1").RefreshToken;
                    // The stored refresh token must differ from the plain "refresh-1", which is
                    // what the cryptographer passed to the storage provides.
                    Assert.NotEqual("refresh-1", stored);
                }

                var actual = oAuthUtilities.GetActualTokens();

                // The refresh is the second request the server saw, and it must send the stored
                // refresh token.
                var refresh = HttpUtility.ParseQueryString(server.Requests[1].Body);
                Assert.Equal("refresh_token", refresh["grant_type"]);
                Assert.Equal("refresh-1", refresh["refresh_token"]);
                Assert.Equal("access-2", actual.AccessToken);
                Assert.Equal("refresh-2", actual.RefreshToken);
                // expires_in is 3600 seconds, which is 60 minutes, so the expiration must be more
                // than 30 minutes ahead.
                Assert.True(actual.ExpirationDate > DateTime.Now.AddMinutes(30));
            }
        }

        // Job A2: the sign-in through the host's IAuthenticationAdapter (EchoingAuthenticationAdapter, as ClientModule registers it),
        // as the browser sign-in's ProcessLoginResult goes: with the echoing stopped nobody is signed in, so the browser's code is
        // exchanged for tokens and the echoing starts for the user, who is then named as signed in. The adapter waits only while
        // the echoing starts or stops, and answers within the time limit.
        [Fact]
        public void WithTheEchoingStoppedTheBrowsersCodeSignsInAndWithItStartedTheUserIsNamed()
        {
            // /v1/OAuth answers the code exchange, /v1/User names the user "Ann", and anything
            // else gets an empty object.
            using (var server = new FakeApiServer(request => request.PathAndQuery == "/v1/OAuth"
                ? FakeApiServer.Response.Json("{\"access_token\":\"access-1\",\"refresh_token\":\"refresh-1\",\"expires_in\":3600}")
                : request.PathAndQuery.StartsWith("/v1/User")
                    ? FakeApiServer.Response.Json("{\"id\":\"user-1\",\"displayName\":\"Ann\"}")
                    : FakeApiServer.Response.Json("{}")))
            using (var host = new ClientCore.ClientHost(server))
            {
                var authentication = host.Container.Resolve<IAuthenticationAdapter>();

                // Runs the call on its own task with a ten-second limit, so a call that blocks
                // fails the test instead of hanging it.
                var userName = Task.Run(authentication.GetAuthenticatedUserName);
                Assert.True(userName.Wait(TimeSpan.FromSeconds(10)), "the sign-in waits for the stopped echoing");
                // Null means nobody is signed in yet.
                Assert.Null(userName.Result);
                // The PKCE code and verifier are both checked below in the exchange request's
                // form.
                Assert.True(authentication.Authenticate(new PkceAuthorizationData { AuthorizationCode = "code-1", CodeVerifier = "verifier-1" }));

                userName = Task.Run(authentication.GetAuthenticatedUserName);
                Assert.True(userName.Wait(TimeSpan.FromSeconds(10)), "the sign-in waits for the started echoing");
                Assert.Equal("Ann", userName.Result);
                // The first request the server saw is the token exchange.
                var exchange = HttpUtility.ParseQueryString(server.Requests.First().Body);
                Assert.Equal("code-1", exchange["code"]);
                Assert.Equal("verifier-1", exchange["code_verifier"]);
                // The access token must be stored under "client-1" in the authentication storage.
                Assert.Equal("access-1", host.Container.Resolve<IAuthenticationStorageAdapter>().GetAccessToken("client-1"));
            }
        }
    }
}
