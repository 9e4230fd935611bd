/*
 * Resolves the effective per-request settings once: each value on the request's
 * ContentServerParameters wins, and a null value, or no parameters object at all, falls back to
 * the handler's flag. For example, handler flags TracingEnabled|InfoRequestRequired with a request
 * override TracingEnabled=false give tracing off and an info request still required.
 */
using System.Net.Http;

namespace ZentaNor.Rest.ContentServerHandler
{
    internal class RequestOptions
    {
        public RequestOptions(HttpRequestMessage request, ContentServerDelegatingHandlerOptions options)
        {
            var contentServerParameters = ContentServerHelper.GetContentServerParameters(request);
            
            // There is no matching handler flag, so this stays null when the request does not set
            // it.
            ContentServerSupported = contentServerParameters?.ContentServerSupported;
            IsTracingEnabled = contentServerParameters?.TracingEnabled ?? options.HasFlag(ContentServerDelegatingHandlerOptions.TracingEnabled);
            IsInfoRequestRequired = contentServerParameters?.InfoRequestRequired ?? options.HasFlag(ContentServerDelegatingHandlerOptions.InfoRequestRequired);
            IsNewVersionSpecificRetryCallRequired = contentServerParameters?.NewVersionSpecificRetryCallRequired ?? options.HasFlag(ContentServerDelegatingHandlerOptions.NewVersionSpecificRetryCallRequired);
            IsDoNotRetryOriginalRequestOnError = contentServerParameters?.DoNotRetryOriginalRequestOnError ?? options.HasFlag(ContentServerDelegatingHandlerOptions.DoNotRetryOriginalRequestOnError);
        }
        public bool? ContentServerSupported { get; }
        public bool IsTracingEnabled { get; }
        public bool IsInfoRequestRequired { get; }
        public bool IsNewVersionSpecificRetryCallRequired { get; }
        public bool IsDoNotRetryOriginalRequestOnError { get; }
    }
}
