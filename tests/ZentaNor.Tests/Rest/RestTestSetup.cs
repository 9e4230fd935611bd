/*
 * TestClientData answers the REST engine's questions about settings and tokens with fixed values
 * aimed at the fake server. RestApi builds the REST stack from it in dependency order: one request
 * builder factory, one set of content formatters, OAuth, a client provider that uses OAuth, then
 * the V1 and V2 controllers listed below. Every controller is given the same factory and provider,
 * and they are wrapped in one facade. Tests build a RestApi per server and make their calls
 * through Facade.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Contexts;
using ZentaNor.Rest;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Infrastructure;
using ZentaNor.Rest.Infrastructure.ContentFormatters;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.Proxy;
using ZentaNor.Rest.V1;
using ZentaNor.Rest.V1.Controllers.Helpers;
using ZentaNor.Rest.V1.Parameters.Helpers;
using ZentaNor.Rest.V2;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;
using V1 = ZentaNor.Rest.V1.Controllers;
using V2 = ZentaNor.Rest.V2.Controllers;

namespace ZentaNor.Tests.Rest
{
    // The client program's data as the REST engine reads it, pointed at the fake API on this machine.
    public class TestClientData : IClientData
    {
        public TestClientData(string baseUrl)
        {
            // baseUrl must end in '/' for v1/ to become its own path segment; without the slash,
            // v1 would be glued onto the port or the last segment.
            ApiUri = new Uri(baseUrl + "v1/");
            // Authority is the host plus the port, with the port left out when it is the scheme's
            // default.
            HostName = ApiUri.Authority;
        }

        public string AccessToken { get; set; } = "access-1";
        public string RefreshToken { get; set; } = "refresh-1";
        /// <summary>
        /// False by default, so ShouldUpdateAccessToken stays false and no refresh request reaches
        /// the fake server.
        /// </summary>
        public bool AccessTokenExpired { get; set; }

        public IEnumerable<IWebResponseHandler> WebResponseHandlers { get; set; } = new IWebResponseHandler[0];
        public string HostName { get; }
        public Uri ApiUri { get; }
        public bool IsRestTracingEnabled => false;
        public bool IsContentServerEnabled { get; set; }
        /// <summary>
        /// NoProxy sends the requests straight to the local fake server.
        /// </summary>
        public ProxySettings ProxySettings { get; } = new ProxySettings { ProxyOption = ProxyOptions.NoProxy };

        public string GetUserAgentString() => "ZentaNor.Tests";
        public string GetClientId() => "client-id";
        public string GetClientSecret(string clientId) => "client-secret";

        /// <summary>
        /// The key is ignored, so one token pair serves every key; clearing the flag stops a second
        /// refresh right after a first one.
        /// </summary>
        public void SaveTokens(NdRefreshTokenResponse accessTokens, string key)
        {
            AccessToken = accessTokens.AccessToken;
            RefreshToken = accessTokens.RefreshToken;
            AccessTokenExpired = false;
        }

        public string GetSavedRefreshToken(string key) => RefreshToken;
        public string GetSavedAccessToken(string key) => AccessToken;
        /// <summary>
        /// A refresh is asked for only when a test sets the expired flag and a refresh token is
        /// still present.
        /// </summary>
        public bool ShouldUpdateAccessToken(string key) => AccessTokenExpired && RefreshToken != null;
        /// <summary>
        /// Token errors are rethrown so that they fail the test instead of being handled.
        /// </summary>
        public void HandleTokenExceptions(Exception exception, string clientId) => throw exception;
    }

    // The REST facade and OAuth joined as the client's RestModule registers them.
    public class RestApi
    {
        public RestApi(IClientData clientData)
        {
            // One factory is shared by OAuth and every controller, so all requests are built from
            // the same client data.
            var requestBuilderFactory = new RequestBuilderFactory(clientData);
            var formatters = new ContentFormattersFactory();
            OAuth = new OAuth(requestBuilderFactory, new OAuthClientProvider(clientData), formatters);
            // The client provider takes the OAuth instance made just above, so OAuth has to be
            // created first.
            var clientProvider = new ClientProvider(clientData, OAuth, new OAuthLocker(), new ContextManager<IRestApiContext>());
            var parameterHelper = new ParameterHelper();
            var executionHelper = new ExecutionHelper();

            // The arguments are matched by position, so their order must follow the V1Facade
            // constructor.
            var v1 = new V1Facade(
                new V1.Cabinet(requestBuilderFactory, clientProvider),
                new V1.CustomAttributeValues(requestBuilderFactory, clientProvider),
                new V1.Document(requestBuilderFactory, clientProvider, formatters, null),
                new V1.Filter(requestBuilderFactory, clientProvider, parameterHelper, executionHelper),
                new V1.Folder(requestBuilderFactory, clientProvider, parameterHelper, executionHelper, formatters),
                new V1.Group(clientProvider, requestBuilderFactory),
                new V1.Repository(requestBuilderFactory, clientProvider),
                new V1.SavedSearch(requestBuilderFactory, clientProvider, parameterHelper, executionHelper),
                new V1.Search(requestBuilderFactory, clientProvider, parameterHelper, executionHelper),
                new V1.Sync(requestBuilderFactory, clientProvider),
                new V1.User(requestBuilderFactory, clientProvider, parameterHelper, executionHelper),
                new V1.Workspace(requestBuilderFactory, clientProvider, parameterHelper, executionHelper));
            var v2 = new V2Facade(
                new V2.Container(requestBuilderFactory, clientProvider, formatters),
                new V2.Search(requestBuilderFactory, clientProvider, formatters),
                new V2.User(requestBuilderFactory, clientProvider),
                new V2.Document(requestBuilderFactory, clientProvider, formatters),
                new V2.Command(requestBuilderFactory, clientProvider, formatters),
                new V2.Cabinet(requestBuilderFactory, clientProvider, formatters),
                new V2.Service(requestBuilderFactory, clientProvider, formatters),
                new V2.HomePage(requestBuilderFactory, clientProvider),
                new V2.Admin(requestBuilderFactory, clientProvider));
            Facade = new RestApiFacade(v1, v2, null);
        }

        public IRestApiFacade Facade { get; }

        public IOAuth OAuth { get; }
    }
}
