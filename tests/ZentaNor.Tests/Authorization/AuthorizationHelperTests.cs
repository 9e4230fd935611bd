/*
 * Tests the PKCE helpers from request to callback. A fixed verifier must map to its known
 * challenge. A generated request must carry its verifier, challenge, state and the client options
 * in the authorization URI. The callback argument that comes back must yield the authorization
 * code paired with that request's verifier. A forged state, an error reply, a callback without a
 * code, or a verifier of the wrong length must each throw PkceException.
 */
using System.Collections.Generic;
using Xunit;
using ZentaNor.Authorization.PKCE.Exceptions;
using ZentaNor.Authorization.PKCE.Helpers;
using ZentaNor.Authorization.PKCE.Models.PkceRequestModels;

namespace ZentaNor.Tests.Authorization
{
    // Jobs A2/D2: browser sign-in with PKCE, as 013 Program.Main and the login view models start it.
    public class AuthorizationHelperTests
    {
        /// <summary>
        /// Shared by every test. The extra query parameter's value contains a space, so the URI
        /// test can check that it is percent-encoded as %20, just as the redirect URI's colon and
        /// slashes become %3A and %2F.
        /// </summary>
        private static readonly ClientOptions Options = new ClientOptions
        {
            AuthorizationHost = "auth.localhost",
            ClientId = "client",
            RedirectUri = "ndsync://OAuthCallback",
            Scope = "full",
            AdditionalRequestQueryParameters = new Dictionary<string, string> { { "whr", "repo 1" } }
        };

        [Fact]
        public void CodeChallengeOfTheRfc7636Example()
        {
            Assert.Equal("E9Melhoa2OwvFrEMTJguCHaoeK1t8URWbuGJSstw-cM",
                AuthorizationHelper.CreateCodeChallenge("dBjftJeZ4CVP-mB92K27uhbUJU1p1r_wW1gFWFOEjXk"));
        }

        [Fact]
        public void RequestAndItsCallbackGiveTheCodeWithTheVerifier()
        {
            var request = AuthorizationHelper.CreateAuthorizationRequest(Options);

            // 43 to 128 characters is the allowed verifier length; the last test expects a
            // verifier outside this range to be refused.
            Assert.InRange(request.CodeVerifier.Length, 43, 128);
            Assert.Equal(AuthorizationHelper.CreateCodeChallenge(request.CodeVerifier), request.CodeChallenge);
            var query = request.AuthorizationUri.Query;
            Assert.Equal("auth.localhost", request.AuthorizationUri.Host);
            Assert.Contains("code_challenge=" + request.CodeChallenge, query);
            Assert.Contains("code_challenge_method=S256", query);
            Assert.Contains("state=" + request.State, query);
            Assert.Contains("redirect_uri=ndsync%3A%2F%2FOAuthCallback", query);
            Assert.Contains("whr=repo%201", query);

            // The callback arrives as a single argument prefixed with "pkceCallback=". Its code is
            // percent-encoded ("abc%2Bd"), so parsing must decode it to "abc+d".
            var args = new[] { "pkceCallback=ndsync://OAuthCallback/?code=abc%2Bd&state=" + request.State };
            Assert.True(AuthorizationHelper.ContainsAuthorizationResponse(args));
            Assert.Equal(request.State, AuthorizationHelper.GetState(args[0]));

            // Parsing takes the original request so that it can compare the returned state and
            // hand the request's verifier back together with the code.
            var data = AuthorizationHelper.ParseAuthorizationResponse(args[0], request);
            Assert.Equal("abc+d", data.AuthorizationCode);
            Assert.Equal(request.CodeVerifier, data.CodeVerifier);
        }

        [Fact]
        public void OtherArgumentsAreNoAuthorizationResponse()
        {
            Assert.False(AuthorizationHelper.ContainsAuthorizationResponse(new[] { "--restartexplorer" }));
            Assert.False(AuthorizationHelper.ContainsAuthorizationResponse(new string[0]));
        }

        /// <summary>
        /// string.Format puts the request's real state into {0}. The first row has no placeholder,
        /// so its state stays "forged". The second row carries an error instead of a code, and the
        /// third has no code at all.
        /// </summary>
        [Theory]
        [InlineData("pkceCallback=ndsync://OAuthCallback?code=abc&state=forged")]
        [InlineData("pkceCallback=ndsync://OAuthCallback?error=access_denied&state={0}")]
        [InlineData("pkceCallback=ndsync://OAuthCallback?state={0}")]
        public void ForgedFailedOrEmptyCallbacksAreRefused(string response)
        {
            var request = AuthorizationHelper.CreateAuthorizationRequest(Options);

            Assert.Throws<PkceException>(() => AuthorizationHelper.ParseAuthorizationResponse(string.Format(response, request.State), request));
        }

        /// <summary>
        /// Both a nine-character string and null fall outside the 43 to 128 range checked above.
        /// </summary>
        [Theory]
        [InlineData("too-short")]
        [InlineData(null)]
        public void VerifierOutsideTheAllowedLengthIsRefused(string codeVerifier)
        {
            Assert.Throws<PkceException>(() => AuthorizationHelper.CreateCodeChallenge(codeVerifier));
        }
    }
}
