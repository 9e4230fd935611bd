/*
 * Supplies the pieces of the PKCE flow that need no I/O. It creates a fresh request holding a
 * random state, a code verifier, its S256 challenge and the authorization page URI. It also parses
 * the callback string into query parameters, either to pull out the state or to check the answer
 * and take the code. CreateAuthorizationRequest runs before the browser opens. GetState runs in
 * the instance that receives the callback, and ParseAuthorizationResponse runs back in the waiting
 * sign-in against the request it kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ZentaNor.Authorization.PKCE.Exceptions;
using ZentaNor.Authorization.PKCE.Models;
using ZentaNor.Authorization.PKCE.Models.PkceRequestModels;
using ZentaNor.Authorization.PKCE.Models.PkceResponseModels;

namespace ZentaNor.Authorization.PKCE.Helpers
{
    /// <summary>
    /// Builds the PKCE authorization request (RFC 7636) and reads the answer that the protocol handler passes on
    /// as "pkceCallback=REDIRECT_URI?code=...&amp;state=...".
    /// </summary>
    public static class AuthorizationHelper
    {
        /// <summary>
        /// The host comes from ClientOptions.AuthorizationHost and the query from the parameters
        /// built in CreateAuthorizationRequest.
        /// </summary>
        private const string AuthorizationUriFormat = "https://{0}/neWeb2/OAuth.aspx?{1}";
        private const string ErrorParameterName = "error";
        private const string ErrorDescriptionParameterName = "error_description";

        // 32 random bytes give a code verifier of 43 characters, the shortest that RFC 7636 allows
        private const int CodeVerifierByteCount = 32;
        /// <summary>
        /// 16 random bytes encode to 24 base64 characters ending in "==", so the state is 22
        /// characters once padding is stripped.
        /// </summary>
        private const int StateByteCount = 16;

        /// <summary>
        /// Whether the program was started by the protocol handler with the answer of the authorization page.
        /// </summary>
        public static bool ContainsAuthorizationResponse(string[] args)
        {
            // A start with no arguments, or with a null first one, counts as a normal start; the
            // prefix is matched ignoring case.
            return args?.Length > 0 && args[0] != null &&
                   args[0].StartsWith(CommonConstants.ProtocolHandlerCallbackPrefix, StringComparison.OrdinalIgnoreCase);
        }

        public static string CreateCodeVerifier()
        {
            // The result holds only letters, digits, '-' and '_', all of which RFC 7636 allows in
            // a verifier.
            return Base64UrlEncode(CreateRandomBytes(CodeVerifierByteCount));
        }

        /// <summary>
        /// The S256 code challenge: BASE64URL(SHA256(ASCII(code_verifier))).
        /// </summary>
        public static string CreateCodeChallenge(string codeVerifier)
        {
            // The bounds are checked before hashing, so a null verifier fails with PkceException
            // rather than a null reference in GetBytes.
            if (codeVerifier == null ||
                codeVerifier.Length < CommonConstants.MinCodeChallengeLength ||
                codeVerifier.Length > CommonConstants.MaxCodeChallengeLength)
            {
                throw new PkceException(
                    $"The code verifier must be {CommonConstants.MinCodeChallengeLength} to {CommonConstants.MaxCodeChallengeLength} characters long.");
            }

            using (var sha256 = SHA256.Create())
            {
                // A SHA-256 digest is always 32 bytes, so every challenge is 43 characters after
                // padding is stripped.
                return Base64UrlEncode(sha256.ComputeHash(Encoding.ASCII.GetBytes(codeVerifier)));
            }
        }

        public static AuthorizationRequest CreateAuthorizationRequest(ClientOptions clientOptions)
        {
            // The verifier is made first because the challenge is derived from it; the request
            // keeps the verifier for the later token exchange.
            var codeVerifier = CreateCodeVerifier();
            var request = new AuthorizationRequest
            {
                State = Base64UrlEncode(CreateRandomBytes(StateByteCount)),
                CodeVerifier = codeVerifier,
                CodeChallenge = CreateCodeChallenge(codeVerifier)
            };

            var query = new Dictionary<string, string>
            {
                ["client_id"] = clientOptions.ClientId,
                ["scope"] = clientOptions.Scope,
                ["response_type"] = CommonConstants.CodeParameterName,
                ["redirect_uri"] = clientOptions.RedirectUri,
                [CommonConstants.StateParameterName] = request.State,
                ["code_challenge"] = request.CodeChallenge,
                ["code_challenge_method"] = CommonConstants.DefaultCodeChallengeEncryptionMethod
            };

            // Extra parameters are set after the standard ones, so an extra key with a standard
            // name, such as state, replaces the standard value.
            if (clientOptions.AdditionalRequestQueryParameters != null)
            {
                foreach (var parameter in clientOptions.AdditionalRequestQueryParameters)
                {
                    query[parameter.Key] = parameter.Value;
                }
            }

            request.AuthorizationUri = new Uri(string.Format(AuthorizationUriFormat, clientOptions.AuthorizationHost, UrlHelper.CreateQueryString(query)));
            return request;
        }

        /// <summary>
        /// The state of the answer, which names the sign-in that waits for it.
        /// </summary>
        public static string GetState(string response)
        {
            // Parsing is shared with ParseAuthorizationResponse, so both processes read the
            // callback's state the same way.
            var state = GetValue(ParseResponse(response), CommonConstants.StateParameterName);
            if (string.IsNullOrEmpty(state))
            {
                throw new PkceException("The authorization response holds no state.");
            }

            return state;
        }

        /// <summary>
        /// Checks the answer against its request and gives the authorization code with the code verifier.
        /// </summary>
        public static AuthorizationDataModel ParseAuthorizationResponse(string response, AuthorizationRequest request)
        {
            var parameters = ParseResponse(response);

            var error = GetValue(parameters, ErrorParameterName);
            // An error parameter wins even when a state and a code are also present; an empty
            // error value still counts, since only null is skipped.
            if (error != null)
            {
                throw new PkceException($"The authorization failed: {error} {GetValue(parameters, ErrorDescriptionParameterName)}".TrimEnd());
            }

            // A missing state gives null, which never equals a state made by
            // CreateAuthorizationRequest, so an answer without a state also fails here.
            if (GetValue(parameters, CommonConstants.StateParameterName) != request.State)
            {
                throw new PkceException("The state of the authorization response does not match the request.");
            }

            var code = GetValue(parameters, CommonConstants.CodeParameterName);
            if (string.IsNullOrEmpty(code))
            {
                throw new PkceException("The authorization response holds no code.");
            }

            // The verifier comes from the kept request, not from the answer, because only the
            // sign-in that made it knows it.
            return new AuthorizationDataModel { AuthorizationCode = code, CodeVerifier = request.CodeVerifier };
        }

        private static Dictionary<string, string> ParseResponse(string response)
        {
            var uri = response ?? string.Empty;
            if (uri.StartsWith(CommonConstants.ProtocolHandlerCallbackPrefix, StringComparison.OrdinalIgnoreCase))
            {
                uri = uri.Substring(CommonConstants.ProtocolHandlerCallbackPrefix.Length);
            }

            // Everything from the first '?' on is passed, question mark included; without a '?',
            // an empty string is parsed.
            var queryStart = uri.IndexOf('?');
            return UrlHelper.ParseQueryString(queryStart < 0 ? string.Empty : uri.Substring(queryStart));
        }

        private static string GetValue(Dictionary<string, string> parameters, string name)
        {
            // A missing parameter gives null instead of throwing, which lets callers tell an
            // absent value from a present one.
            return parameters.TryGetValue(name, out var value) ? value : null;
        }

        private static byte[] CreateRandomBytes(int count)
        {
            var bytes = new byte[count];
            // The bytes come from a cryptographic generator, because the state and the verifier
            // must not be guessable.
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }

            return bytes;
        }

        private static string Base64UrlEncode(byte[] bytes)
        {
            // Standard base64 is turned into base64url by dropping the padding and mapping '+' to
            // '-' and '/' to '_'; for example, bytes FB FF give "+/8=", which becomes "-_8".
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
