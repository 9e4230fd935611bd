/*
 * Runs the PKCE sign-in and a token refresh against the fake server. Its responder issues one
 * token pair for the code grant and another for any other grant, and answers every other path with
 * a user. The test first checks the code-exchange form, then saves the tokens, marks them expired
 * and makes a user call, so the refresh goes out first.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using Xunit;
using ZentaNor.Authorization.PKCE.Helpers;

namespace ZentaNor.Tests.Rest
{
    public class OAuthTests
    {
        // Job A2: sign-in exchanges the code with its PKCE verifier; an expired access token is renewed with the refresh token
        // before the next call goes out, and the call carries the new token.
        [Fact]
        public void CodeExchangeWithVerifierThenRefreshBeforeTheNextCall()
        {
            using (var server = new FakeApiServer(request =>
            {
                if (request.PathAndQuery == "/v1/OAuth")
                {
                    // The token request body is a URL-encoded form, so it is parsed like a query
                    // string.
                    var form = HttpUtility.ParseQueryString(request.Body);
                    return form["grant_type"] == "authorization_code"
                        ? FakeApiServer.Response.Json("{\"access_token\":\"access-2\",\"refresh_token\":\"refresh-2\",\"expires_in\":3600}")
                        : FakeApiServer.Response.Json("{\"access_token\":\"access-3\",\"refresh_token\":\"refresh-3\",\"expires_in\":3600}");
                }

                return FakeApiServer.Response.Json("{\"id\":\"u-1\",\"displayName\":\"Ann\"}");
            }))
            {
                var clientData = new TestClientData(server.BaseUrl);
                var api = new RestApi(clientData);

                var verifier = AuthorizationHelper.CreateCodeVerifier();
                var tokens = api.OAuth.ObtainTokensByCode("code-1", verifier, "http://localhost/cb", "client-id", "client-secret");

                Assert.True(tokens.IsSuccessful, tokens.ToString());
                Assert.Equal("access-2", tokens.Result.AccessToken);
                // Single holds because exchanging the code sends exactly one request.
                var exchange = server.Requests.Single();
                var form = HttpUtility.ParseQueryString(exchange.Body);
                Assert.Equal("POST", exchange.Method);
                // Client credentials go as HTTP Basic: the base64 of the id and secret joined by a
                // colon.
                Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("client-id:client-secret")), exchange.Authorization);
                Assert.Equal("authorization_code", form["grant_type"]);
                Assert.Equal("code-1", form["code"]);
                Assert.Equal(verifier, form["code_verifier"]);
                Assert.Equal("http://localhost/cb", form["redirect_uri"]);

                clientData.SaveTokens(tokens.Result, "client-id");
                // Forces the next call to renew first, so Requests[1] is the refresh and
                // Requests[2] is the user call.
                clientData.AccessTokenExpired = true;
                var user = api.Facade.V1.User.GetUserInfo(null);

                Assert.Equal("Ann", user.Result.DisplayName);
                var refresh = HttpUtility.ParseQueryString(server.Requests[1].Body);
                Assert.Equal("refresh_token", refresh["grant_type"]);
                Assert.Equal("refresh-2", refresh["refresh_token"]);
                Assert.Equal("/v1/User/info", server.Requests[2].PathAndQuery);
                Assert.Equal("Bearer access-3", server.Requests[2].Authorization);
                // The refresh token from the refresh response is stored back into the client data.
                Assert.Equal("refresh-3", clientData.RefreshToken);
            }
        }
    }
}
