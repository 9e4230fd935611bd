/*
 * Sets the Authorization header on every request the handler passes on.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace ZentaNor.Rest.Infrastructure.DelegatingHandlers
{
    /// <summary>Signs each request with the header given at the time it is sent.</summary>
    public class AuthorizationHandler : DelegatingHandler
    {
        private readonly Func<AuthenticationHeaderValue> getHeader;

        public AuthorizationHandler(Func<AuthenticationHeaderValue> getHeader)
        {
            this.getHeader = getHeader;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The header is fetched per send, so a refreshed token applies to each request; a null
            // header removes Authorization from the request.
            request.Headers.Authorization = getHeader();
            return base.SendAsync(request, cancellationToken);
        }
    }
}
