/*
 * Runs both halves of a browser-based PKCE sign-in across two processes. BeginSignInSequenceAsync
 * builds the request, opens the browser and waits on a named pipe whose name carries the request's
 * random state. ProcessSignInResponseAsync runs in the instance the protocol handler starts; it
 * reads the state from the callback, connects to that same pipe and writes the raw callback text.
 * The waiting side checks the answer through AuthorizationHelper. Unless the options ask for the
 * raw authorization data, it then trades the code for tokens at the provider's token endpoint.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZentaNor.Authorization.PKCE.Contracts;
using ZentaNor.Authorization.PKCE.Exceptions;
using ZentaNor.Authorization.PKCE.Helpers;
using ZentaNor.Authorization.PKCE.Models.PkceRequestModels;
using ZentaNor.Authorization.PKCE.Models.PkceResponseModels;

namespace ZentaNor.Authorization.PKCE
{
    /// <summary>
    /// Signs in through the default browser with PKCE. The browser sends the answer to the protocol handler, which
    /// starts the program again; that instance hands the answer over a named pipe to the sign-in waiting for it.
    /// </summary>
    public static class AuthorizationProvider
    {
        /// <summary>
        /// The application name and the state make up the pipe name, so each sign-in gets its own
        /// pipe and an answer reaches only the sign-in whose state it carries.
        /// </summary>
        private const string PipeNameFormat = "ZentaNor.Authorization.{0}.{1}";
        private const string BasicAuthenticationScheme = "Basic";
        private const string UserAgentHeaderName = "User-Agent";

        /// <summary>
        /// Opens the authorization page and waits for its answer; gives the authorization data when the client
        /// asked for it, else the tokens requested with it.
        /// </summary>
        public static async Task<AuthorizationResponse> BeginSignInSequenceAsync(ClientOptions clientOptions, CancellationToken cancellationToken)
        {
            var request = AuthorizationHelper.CreateAuthorizationRequest(clientOptions);
            string response;

            // The server pipe is created before the browser opens, so it already exists when the
            // other instance tries to connect; only one server instance is allowed under this
            // name.
            using (var pipe = new NamedPipeServerStream(GetPipeName(request.State), PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            {
                LogsHelper.LogTrace($"Opening the authorization page of {clientOptions.AuthorizationHost}.");
                // Starting the URI as a process lets the shell open it in the default browser;
                // nothing waits for the browser itself.
                Process.Start(request.AuthorizationUri.AbsoluteUri);

                // Only this wait honours the cancellation token; once a client connects, the read
                // below runs until the writer closes its end.
                await pipe.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);
                using (var reader = new StreamReader(pipe))
                {
                    // ReadToEndAsync returns only when the other instance disposes its writer and
                    // pipe, so the whole callback string arrives in one piece.
                    response = await reader.ReadToEndAsync().ConfigureAwait(false);
                }
            }

            LogsHelper.LogTrace("The authorization response is received.");
            // Throws PkceException on an error answer, on a state that differs from this
            // request's, or on a missing code.
            var authorizationData = AuthorizationHelper.ParseAuthorizationResponse(response, request);

            if (clientOptions.ReturnAuthorizationData)
            {
                return new AuthorizationResponse { AuthorizationDataModel = authorizationData };
            }

            // The code exchange happens only here, after the pipe is closed, using the verifier
            // kept in the request.
            return new AuthorizationResponse { TokensModel = await RequestTokensAsync(clientOptions, authorizationData, cancellationToken).ConfigureAwait(false) };
        }

        /// <summary>
        /// Hands the answer that the protocol handler got ("pkceCallback=...") to the sign-in waiting for it.
        /// </summary>
        public static async Task ProcessSignInResponseAsync(string response, int timeoutInSeconds)
        {
            // A callback without a state fails here with PkceException before any pipe is opened.
            var state = AuthorizationHelper.GetState(response);

            // "." is the local machine; the name matches the waiting sign-in's pipe only when the
            // state is the same.
            using (var pipe = new NamedPipeClientStream(".", GetPipeName(state), PipeDirection.Out, PipeOptions.Asynchronous))
            {
                // The timeout is given in milliseconds, so 30 seconds becomes 30000; if no sign-in
                // is waiting under that name, ConnectAsync throws a TimeoutException when the time
                // runs out.
                await pipe.ConnectAsync((int)TimeSpan.FromSeconds(timeoutInSeconds).TotalMilliseconds).ConfigureAwait(false);
                using (var writer = new StreamWriter(pipe))
                {
                    // Disposing the writer flushes the text and closes the pipe, which ends
                    // ReadToEndAsync on the waiting side.
                    await writer.WriteAsync(response).ConfigureAwait(false);
                }
            }
        }

        private static async Task<TokensModel> RequestTokensAsync(ClientOptions clientOptions, AuthorizationDataModel authorizationData, CancellationToken cancellationToken)
        {
            var provider = clientOptions.ProviderInformation;

            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Post, provider.OAuthEndpoint))
            {
                // Client credentials go as HTTP Basic, the base64 of ASCII "id:secret"; for
                // example, id "a" and secret "b" give "YTpi".
                request.Headers.Authorization = new AuthenticationHeaderValue(BasicAuthenticationScheme,
                    Convert.ToBase64String(Encoding.ASCII.GetBytes(clientOptions.ClientId + ":" + clientOptions.ClientSecret)));
                // The header is added without validation, so the composed value is sent as it is;
                // the provider's own user agent is used when it is set.
                request.Headers.TryAddWithoutValidation(UserAgentHeaderName,
                    provider.UserAgent ?? $"{CommonConstants.ApplicationName}/{EnvironmentHelper.AppVersion} {EnvironmentHelper.OsInfo}");
                request.Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["grant_type"] = "authorization_code",
                    [CommonConstants.CodeParameterName] = authorizationData.AuthorizationCode,
                    ["redirect_uri"] = clientOptions.RedirectUri,
                    ["code_verifier"] = authorizationData.CodeVerifier
                });

                using (var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before the status is checked so that an error answer's
                    // error and error_description can go into the exception.
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var tokens = JsonConvert.DeserializeObject<TokenResponseContract>(content);

                    // A success status alone is not enough: an empty body that deserializes to
                    // null, or a missing access token, also fails.
                    if (!response.IsSuccessStatusCode || string.IsNullOrEmpty(tokens?.AccessToken))
                    {
                        // TrimEnd drops the trailing space left when the description is null, so a
                        // 400 with error "invalid_grant" reads "(400): invalid_grant".
                        throw new PkceException($"The token request failed ({(int)response.StatusCode}): {tokens?.Error} {tokens?.ErrorDescription}".TrimEnd());
                    }

                    return new TokensModel
                    {
                        AccessToken = tokens.AccessToken,
                        RefreshToken = tokens.RefreshToken,
                        TokenType = tokens.TokenType,
                        ExpiresIn = tokens.ExpiresIn
                    };
                }
            }
        }

        private static string GetPipeName(string state)
        {
            return string.Format(PipeNameFormat, CommonConstants.ApplicationName, state);
        }
    }
}
