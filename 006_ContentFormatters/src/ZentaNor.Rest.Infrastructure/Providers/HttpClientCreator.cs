/*
 * Assembles HttpClient instances and their handler pipelines from the client data. Create gives a
 * client its own pipeline, which the client disposes with itself. CreateHandler and CreateClient
 * can also be called separately so that one pipeline is shared by several clients that must not
 * dispose it. Every client gets the user agent, when there is one, and a JSON Accept header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using ZentaNor.Rest.ContentServerHandler;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.Proxy;
using CookieContainer = ZentaNor.Client.Common.Infrastructure.CookieContainer;

namespace ZentaNor.Rest.Infrastructure.Providers
{
    /// <summary>
    /// Creates the clients of the REST engine: proxy and cookies of the client program, its user agent,
    /// the content server handler when enabled, and the given handlers in front.
    /// </summary>
    public static class HttpClientCreator
    {
        public static HttpClient Create(IClientData clientData, Uri baseAddress, IEnumerable<DelegatingHandler> handlers)
        {
            // disposeHandler is true because this pipeline belongs to this client alone.
            return CreateClient(clientData, baseAddress, CreateHandler(clientData, handlers), true);
        }

        public static HttpMessageHandler CreateHandler(IClientData clientData, IEnumerable<DelegatingHandler> handlers)
        {
            // Null settings fall back to the system proxy; NoProxy yields null, which turns
            // UseProxy off below.
            var proxy = ProxySettings.GetWebProxyFromSettings(clientData.ProxySettings);
            // When the content server handler is enabled, the inner handler does not follow
            // redirects itself, so redirect answers reach the handlers above it.
            HttpMessageHandler handler = new HttpClientHandler
            {
                CookieContainer = CookieContainer.Current,
                UseCookies = true,
                UseDefaultCredentials = false,
                Proxy = proxy,
                UseProxy = proxy != null,
                AllowAutoRedirect = !clientData.IsContentServerEnabled,
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            };

            if (clientData.IsContentServerEnabled)
            {
                // The content server handler always gets these two options; tracing is added only
                // when REST tracing is enabled.
                var options = ContentServerDelegatingHandlerOptions.InfoRequestRequired
                    | ContentServerDelegatingHandlerOptions.NewVersionSpecificRetryCallRequired;
                if (clientData.IsRestTracingEnabled)
                {
                    options |= ContentServerDelegatingHandlerOptions.TracingEnabled;
                }

                handler = new ContentServerDelegatingHandler(options) { InnerHandler = handler };
            }

            // Walking the list in reverse makes its first item outermost: for [A, B] the chain is
            // A, B, content server handler (if any), HttpClientHandler. Each given handler's
            // InnerHandler is overwritten here, so a handler instance can sit in only one chain.
            foreach (var delegatingHandler in (handlers ?? Enumerable.Empty<DelegatingHandler>()).Reverse())
            {
                delegatingHandler.InnerHandler = handler;
                handler = delegatingHandler;
            }

            return handler;
        }

        public static HttpClient CreateClient(IClientData clientData, Uri baseAddress, HttpMessageHandler handler, bool disposeHandler)
        {
            // With disposeHandler false the caller keeps ownership of the pipeline and must
            // dispose it.
            var client = new HttpClient(handler, disposeHandler) { BaseAddress = baseAddress };
            var userAgent = clientData.GetUserAgentString();
            if (!string.IsNullOrWhiteSpace(userAgent))
            {
                // Added without validation so a user agent string that the strict header parser
                // would reject is still sent.
                client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgent);
            }

            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }
    }
}
