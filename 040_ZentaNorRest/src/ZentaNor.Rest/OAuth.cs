/*
 * Calls the OAuth endpoints: trading an authorization code, with or without a code verifier, or a
 * refresh token for tokens, revoking a token, and reading user info. Each call takes a new builder
 * from the factory and seeds it with a private ControllerMetadata that names its version and base
 * part. It then executes on a client from the OAuth client provider with an Authorization header.
 * Token requests are form-encoded POSTs to the "OAuth" base with Basic app credentials. Revoke and
 * user info send a Bearer access token instead.
 */
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.ContentFormatters;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.Rest
{
    public class OAuth : IOAuth
    {
        /// <summary>
        /// Stands in for a controller instance, so each request can pick its own API version and
        /// base part.
        /// </summary>
        private class ControllerMetadata : IControllerMetadata
        {
            public ApiVersion ApiVersion { get; set; }
            public string BaseUrlPart { get; set; }
        }
        /// <summary>
        /// Form field names and values for token requests. "refresh_token" serves both as the
        /// grant_type value and as the name of the field that carries the token.
        /// </summary>
        private const string RedirectUriPart = "redirect_uri";
        private const string CodeUriPart = "code";
        private const string CodeVerifierUriPart = "code_verifier";
        private const string GrantTypeUriPart = "grant_type";
        private const string AuthorizationCodeUriPart = "authorization_code";
        private const string RefreshTokenUriPart = "refresh_token";
        private const string BasicAuthSchemeUriPart = "Basic";
        private const string BearerAuthSchemeUriPart = "Bearer";

        /// <summary>
        /// Path parts: "OAuth" is the base for token and revoke calls, and "User" is the base for
        /// user info.
        /// </summary>
        private const string OAuthUriPart = "OAuth";
        private const string User = "User";
        private const string RevokeUriPart = "revoke";
        private const string InfoUriPart = "info";
        private readonly IOAuthClientProvider clientProvider;
        private readonly IRequestBuilderFactory requestBuilderFactory;
        private readonly IContentFormattersFactory contentFormattersFactory;

        public OAuth(IRequestBuilderFactory requestBuilderFactory,
            IOAuthClientProvider clientProvider,
            IContentFormattersFactory contentFormattersFactory)
        {
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
            this.contentFormattersFactory = contentFormattersFactory;
        }

        /// <summary>
        /// Passes an empty verifier, so BuildRequestParameters adds no code_verifier field.
        /// </summary>
        public OperationResult<NdRefreshTokenResponse> ObtainTokensByCode(
            string code,
            string redirectUrl,
            string ndAppId,
            string ndAppSecret)
        {
            var requestParameters = BuildRequestParameters(code, redirectUrl, string.Empty);
            return ObtainTokens(requestParameters, ndAppId, ndAppSecret);
        }

        /// <summary>
        /// The verifier is the second argument here but the last argument of
        /// BuildRequestParameters, so the order is swapped on the call.
        /// </summary>
        public OperationResult<NdRefreshTokenResponse> ObtainTokensByCode(
            string code,
            string codeVerifier,
            string redirectUrl,
            string ndAppId,
            string ndAppSecret)
        {
            var requestParameters = BuildRequestParameters(code, redirectUrl, codeVerifier);
            return ObtainTokens(requestParameters, ndAppId, ndAppSecret);
        }

        public OperationResult<NdRefreshTokenResponse> ObtainTokensByRefreshToken(
            string refreshToken,
            string ndAppId,
            string ndAppSecret)
        {
            // A null or empty refresh token returns a failed result at once, without building or
            // sending any request.
            if (string.IsNullOrEmpty(refreshToken))
            {
                return new OperationResult<NdRefreshTokenResponse>
                {
                    Status = OperationStatus.UnsupportedMediaType,
                    StatusMessage = "No refresh token",
                    Result = null
                };
            }

            // The form body becomes grant_type=refresh_token and refresh_token=<the given token>.
            var requestParameters = new List<IRequestParameter<string>>
            {
                new RequestParameter<string>(GrantTypeUriPart, RefreshTokenUriPart, false),
                new RequestParameter<string>(RefreshTokenUriPart, refreshToken, false)
            };

            return ObtainTokens(requestParameters, ndAppId, ndAppSecret);
        }

        /// <summary>
        /// Posts the token and its type hint form-encoded to OAuth/revoke under API V2,
        /// authenticated with the caller's Bearer token. Host is passed through to the client
        /// provider.
        /// </summary>
        public OperationResult<NdRevokeTokenResponse> RevokeToken(string accessToken, string token, TokenTypeHint hint, string host = null)
        {
            var builder = requestBuilderFactory.Get();
            builder
                .SetInitialData(new ControllerMetadata { ApiVersion = ApiVersion.V2, BaseUrlPart = OAuthUriPart })
                .SetMethod(HttpMethod.Post)
                .AddUriPart(RevokeUriPart)
                .SetContentFormatter(contentFormattersFactory.GetSpecific<FormUrlEncodedFormatter>())
                .AddBodyParameter(
                    new TokenParameter().SetValue(token))
                .AddBodyParameter(
                    new TokenTypeHintParameter().SetValue(hint));

            return builder.Build<NdRevokeTokenResponse>().Execute(clientProvider.GetClient(GetAuthenticationHeader(accessToken), host), default);
        }

        /// <summary>
        /// Requests User/info, or User/{userId}/info when userId is not blank, with no API version
        /// and with the Bearer access token.
        /// </summary>
        public OperationResult<NdUserInfo> GetUserInfo(string userId, string accessToken)
        {
            var builder = requestBuilderFactory.Get();
            builder
                .SetInitialData(new ControllerMetadata { ApiVersion = ApiVersion.Undefined, BaseUrlPart = User })
                .SetMethod(HttpMethod.Get);

            if (!string.IsNullOrWhiteSpace(userId))
            {
                builder.AddUriPart(userId);
            }

            builder.AddUriPart(InfoUriPart);

            return builder.Build<NdUserInfo>().Execute(clientProvider.GetClient(GetAuthenticationHeader(accessToken), null), default);
        }

        /// <summary>
        /// Builds Basic credentials as "appId:secret" encoded to ASCII and then to Base64. App "a"
        /// with secret "b" gives "YTpi". Characters outside ASCII become '?' before encoding.
        /// </summary>
        private AuthenticationHeaderValue GetAuthenticationHeader(string ndAppId, string ndAppSecret)
        {
            var appIdWithSecret = ndAppId + ":" + ndAppSecret;
            var byteArray = Encoding.ASCII.GetBytes(appIdWithSecret);

            return new AuthenticationHeaderValue(BasicAuthSchemeUriPart, Convert.ToBase64String(byteArray));
        }

        /// <summary>
        /// The access token goes into the Bearer header exactly as given.
        /// </summary>
        private AuthenticationHeaderValue GetAuthenticationHeader(string accessToken)
        {
            return new AuthenticationHeaderValue(BearerAuthSchemeUriPart, accessToken);
        }

        /// <summary>
        /// Always sends grant_type=authorization_code, code and redirect_uri, and adds
        /// code_verifier only when it is non-empty, so both code overloads share this method.
        /// </summary>
        private List<IRequestParameter<string>> BuildRequestParameters(string code, string redirectUrl, string codeVerifier)
        {
            var requestParameters = new List<IRequestParameter<string>>
            {
                new RequestParameter<string>(GrantTypeUriPart, AuthorizationCodeUriPart, false),
                new RequestParameter<string>(CodeUriPart, code, false),
                new RequestParameter<string>(RedirectUriPart, redirectUrl, false)
            };
            if (!string.IsNullOrEmpty(codeVerifier))
            {
                requestParameters.Add(new RequestParameter<string>(CodeVerifierUriPart, codeVerifier, false));
            }

            return requestParameters;
        }

        /// <summary>
        /// Shared path for both grant types: a form-encoded POST to the "OAuth" base with no
        /// version, authenticated with Basic app credentials and run with a default cancellation
        /// token.
        /// </summary>
        private OperationResult<NdRefreshTokenResponse> ObtainTokens(IEnumerable<IRequestParameter<string>> requestParameters, string ndAppId, string ndAppSecret)
        {
            var builder = requestBuilderFactory.Get();
            builder
                .SetInitialData(new ControllerMetadata { ApiVersion = ApiVersion.Undefined, BaseUrlPart = OAuthUriPart })
                .SetMethod(HttpMethod.Post)
                .SetContentFormatter(contentFormattersFactory.GetSpecific<FormUrlEncodedFormatter>())
                .AddBodyParameter(requestParameters);

            return builder.Build<NdRefreshTokenResponse>().Execute(clientProvider.GetClient(GetAuthenticationHeader(ndAppId, ndAppSecret), null), default);
        }
    }
}
