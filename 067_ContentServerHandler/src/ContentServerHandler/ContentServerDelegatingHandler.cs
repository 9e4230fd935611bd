/*
 * Routes a marked download or upload through the content server and falls back to the API when
 * that fails. SendAsync reads the request body into a byte array once. It then decides whether the
 * content server may be used and sends a flagged copy to the API. On a 3xx answer with a Location,
 * it sends the body to that location. If that attempt fails, it sends a further copy to the API
 * with the flag off. Every send goes through SendTraced. Each send gets a fresh message built by
 * Copy and CopyContent from the shared bytes.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZentaNor.Rest.ContentServerHandler.Tracing;

namespace ZentaNor.Rest.ContentServerHandler
{
    /// <summary>
    /// Sends the content of a document (download or upload) through the content server when the API hands it over:
    /// the API answers a content operation with a redirect to the content server; when the content server fails,
    /// the original request is sent again to the API, telling it not to use the content server
    /// (for an upload that created a new version, to that version).
    /// Requests that are not marked with <see cref="ContentServerParameters"/> pass unchanged.
    /// </summary>
    public class ContentServerDelegatingHandler : DelegatingHandler
    {
        /// <summary>
        /// Handler-wide settings; RequestOptions combines them with each request's own markers.
        /// </summary>
        private readonly ContentServerDelegatingHandlerOptions options;

        public ContentServerDelegatingHandler(ContentServerDelegatingHandlerOptions options)
        {
            this.options = options;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var operation = ContentServerHelper.GetOperation(request);
            // Requests without content-server parameters, or with no recognised operation, go
            // straight to the inner handler untouched.
            if (ContentServerHelper.GetContentServerParameters(request) == null || operation == ContentServerOperation.None)
            {
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }

            var requestOptions = new RequestOptions(request, options);
            // The body is kept as bytes so that up to three sends (API, content server, retry) can
            // each get their own content.
            var body = request.Content == null ? null : await request.Content.ReadAsByteArrayAsync().ConfigureAwait(false);

            // A value already set in the request options wins; if it is null and no info request
            // is required, support is assumed true without any call.
            var contentServerSupported = requestOptions.ContentServerSupported
                ?? (!requestOptions.IsInfoRequestRequired || await IsContentServerSupported(requestOptions, request, cancellationToken).ConfigureAwait(false));
            if (!contentServerSupported)
            {
                requestOptions.TraceDebug("Content server is not supported for the document", request);
                // Sent once with the flag off; whatever the API answers is returned as is.
                return await SendTraced(requestOptions, Copy(request, body, request.RequestUri, false), cancellationToken).ConfigureAwait(false);
            }

            var response = await SendTraced(requestOptions, Copy(request, body, request.RequestUri, true), cancellationToken).ConfigureAwait(false);
            var location = response.Headers.Location;
            // A non-3xx answer, or a 3xx without Location, means the API served the request
            // itself, so it is returned directly.
            if (!IsRedirect(response.StatusCode) || location == null)
            {
                return response;
            }

            // Only uploads read a new version number from the redirect body; it picks the retry
            // target later.
            var newVersion = operation == ContentServerOperation.Upload ? await ReadNewVersion(response).ConfigureAwait(false) : null;
            // Uploads go to the content server as PUT, everything else as GET; a relative Location
            // is resolved against the original request URI.
            var contentServerRequest = new HttpRequestMessage(operation == ContentServerOperation.Upload ? HttpMethod.Put : HttpMethod.Get,
                location.IsAbsoluteUri ? location : new Uri(request.RequestUri, location));
            if (body != null)
            {
                contentServerRequest.Content = CopyContent(request.Content, body);
            }

            try
            {
                var contentServerResponse = await SendTraced(requestOptions, contentServerRequest, cancellationToken).ConfigureAwait(false);
                // With do-not-retry set, even a failing content-server answer is returned to the
                // caller.
                if (contentServerResponse.IsSuccessStatusCode || requestOptions.IsDoNotRetryOriginalRequestOnError)
                {
                    return contentServerResponse;
                }

                requestOptions.TraceWarning($"Content server answered {(int)contentServerResponse.StatusCode}", contentServerRequest);
                contentServerResponse.Dispose();
            }
            catch (HttpRequestException exception) when (!requestOptions.IsDoNotRetryOriginalRequestOnError)
            {
                // Reached only for HttpRequestException while retrying is allowed; other
                // exceptions, and all of them when retrying is off, propagate.
                requestOptions.TraceException(contentServerRequest, exception);
            }

            // An upload that produced a new version retries against that version when the options
            // ask for it; otherwise the original URI is reused.
            var retryUri = newVersion != null && requestOptions.IsNewVersionSpecificRetryCallRequired
                ? ContentServerHelper.GetNewVersionUri(request.RequestUri, newVersion)
                : request.RequestUri;
            var retry = Copy(request, body, retryUri, false);
            // Uri compares by value here, so the method changes to PUT only when the new-version
            // URI really differs.
            if (retryUri != request.RequestUri)
            {
                retry.Method = HttpMethod.Put;
            }

            requestOptions.TraceDebug("Sending the original request again without the content server", retry);
            return await SendTraced(requestOptions, retry, cancellationToken).ConfigureAwait(false);
        }

        private async Task<bool> IsContentServerSupported(RequestOptions requestOptions, HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // No info URI can be built for this request, so the content server is treated as
            // unsupported without sending anything.
            var infoUri = ContentServerHelper.GetInfoRequestUri(request.RequestUri);
            if (infoUri == null)
            {
                return false;
            }

            var infoRequest = new HttpRequestMessage(HttpMethod.Get, infoUri);
            // Only the Authorization header is carried over to the info request.
            infoRequest.Headers.Authorization = request.Headers.Authorization;
            using (var response = await SendTraced(requestOptions, infoRequest, cancellationToken).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    return false;
                }

                var info = JsonConvert.DeserializeObject<DocumentInfoModel>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                // True only when the answer parses and its Status.ContentServerSupported is true;
                // a missing status or field counts as false.
                return info?.Status?.ContentServerSupported == true;
            }
        }

        /// <summary>
        /// Traces each request and its response; exceptions are traced and rethrown unchanged.
        /// </summary>
        private async Task<HttpResponseMessage> SendTraced(RequestOptions requestOptions, HttpRequestMessage request, CancellationToken cancellationToken)
        {
            requestOptions.TraceRequest(request);
            try
            {
                var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                requestOptions.TraceResponse(response);
                return response;
            }
            catch (Exception exception)
            {
                requestOptions.TraceException(request, exception);
                throw;
            }
        }

        private static async Task<string> ReadNewVersion(HttpResponseMessage response)
        {
            var content = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            try
            {
                // An empty body, or one that is not valid JSON, gives null, so the retry falls
                // back to the original URI.
                return string.IsNullOrWhiteSpace(content) ? null : JsonConvert.DeserializeObject<NdServerResponseModel>(content)?.NewVer;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static bool IsRedirect(HttpStatusCode statusCode)
        {
            // Any status from 300 to 399 counts, for example 302 or 307.
            return (int)statusCode >= 300 && (int)statusCode < 400;
        }

        private static HttpRequestMessage Copy(HttpRequestMessage request, byte[] body, Uri uri, bool contentServerSupported)
        {
            // A new message is needed because an HttpRequestMessage can be sent only once; the
            // helper writes the content-server flag into the URI.
            var copy = new HttpRequestMessage(request.Method, ContentServerHelper.SetContentServerSupported(uri, contentServerSupported));
            foreach (var header in request.Headers)
            {
                // Headers are added without validation so they are copied exactly as they were.
                copy.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            foreach (var property in request.Properties)
            {
                copy.Properties[property.Key] = property.Value;
            }

            if (body != null)
            {
                copy.Content = CopyContent(request.Content, body);
            }

            return copy;
        }

        private static HttpContent CopyContent(HttpContent content, byte[] body)
        {
            // Each copy gets its own ByteArrayContent over the shared bytes, with the original
            // content headers such as Content-Type.
            var copy = new ByteArrayContent(body);
            foreach (var header in content.Headers)
            {
                copy.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return copy;
        }
    }
}
