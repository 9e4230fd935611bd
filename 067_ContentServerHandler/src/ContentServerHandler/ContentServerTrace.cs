/*
 * Writes request, response, warning, debug and error lines to a named TraceSource, each gated by
 * the request's IsTracingEnabled value. Every line starts with a Guid stored on the request, so
 * all lines for one request and its response share that id. Token-like values in the URI are
 * masked before formatting. Writing runs inside TraceSafe, so a tracing failure is reported to
 * Trace rather than thrown to the caller.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace ZentaNor.Rest.ContentServerHandler.Tracing
{
    internal static class ContentServerTraceHelper
    {
        private const string TraceSourceName = "ZentaNor.Rest.ContentServer";
        private const string GuidRequestProperty = "Guid";

        private const string DebugMessageFormat =
            "{0} ----- TRACE - Date: {1}, Message: {2}, RequestUri: {3}{4}";
        private const string WarningMessageFormat =
            "{0} ----- WARNING - Date: {1}, Message: {2}, RequestUri: {3}{4}";
        private const string RequestMessageFormat =
            "{0} >>>>> REQUEST - Date: {1}, requestMethod: {2}, RequestUri: {3}{4}";
        private const string ResponseMessageFormat =
            "{0} <<<<< RESPONSE -  Date {1}, responseUri: {2}, response status code: {3}{4}";
        private const string ErrorMessageFormat =
            "{0} ***** ERROR - Date: {1}, requestUri: {2}, exception message: {3}{4}";
        private const string ExceptionMessageFormat =
            "{0} ***** ERROR - Date: {1}, requestUri: {2}{3}{4}{5}";

        /// <summary>
        /// Created on first use, and only when a trace call passes its IsTracingEnabled check;
        /// Lazy's default mode builds it once even under concurrent calls.
        /// </summary>
        private static readonly Lazy<TraceSource> traceSource = new Lazy<TraceSource>(() => new TraceSource(TraceSourceName));

        /// <summary>
        /// Masks the value after code, refresh_token, access_token or Authorization followed by ':'
        /// or '=', with optional quotes, up to the next quote, '&amp;' or end of line; e.g.
        /// "?code=abc&amp;state=x" becomes "?code=*****&amp;state=x".
        /// </summary>
        private static readonly Regex startRegex = new Regex("(?<=\"?\\b(code|refresh_token|access_token|Authorization)\\b\"?[:=]\"?).+?(?=\"|&|\\s*$)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Multiline);

        private static string StarSensitiveData(string message)
        {
            return startRegex.Replace(message, "*****");
        }

        /// <summary>
        /// The first call on a request stores a new Guid under "Guid" in its Properties; later
        /// calls return that stored value, which ties every trace line for the request together.
        /// </summary>
        private static Guid GetOrSetRequestGuidProperty(HttpRequestMessage request)
        {
            var requestIdProperty = request.Properties.ContainsKey(GuidRequestProperty)
                ? request.Properties[GuidRequestProperty]
                : null;
            if (requestIdProperty == null)
            {
                request.Properties.Add(GuidRequestProperty, Guid.NewGuid());
                return (Guid)request.Properties[GuidRequestProperty];
            }
            return (Guid)requestIdProperty;
        }

        /// <summary>
        /// Logged at Warning level; the Guid, UTC time, caller message and masked URI fill the
        /// format in that order.
        /// </summary>
        public static void TraceWarning(this RequestOptions requestOptions, string message, HttpRequestMessage request)
        {
            if (requestOptions.IsTracingEnabled)
            {
                TraceSafe(() =>
                {
                    var requestMessage = string.Format(WarningMessageFormat,
                        GetOrSetRequestGuidProperty(request),
                        DateTime.UtcNow, message, StarSensitiveData(request.RequestUri.ToString()), Environment.NewLine);
                    
                    traceSource.Value.TraceEvent(TraceEventType.Warning, 0, requestMessage);
                    traceSource.Value.Flush();
                });
            }      
        }

        /// <summary>
        /// Same shape as TraceWarning but logged at Verbose level, so listeners filtering on
        /// Information or above drop it.
        /// </summary>
        public static void TraceDebug(this RequestOptions requestOptions, string message, HttpRequestMessage request)
        {
            if (requestOptions.IsTracingEnabled)
            {
                TraceSafe(() =>
                {
                    var requestMessage = string.Format(DebugMessageFormat,
                        GetOrSetRequestGuidProperty(request),
                        DateTime.UtcNow, message, StarSensitiveData(request.RequestUri.ToString()), Environment.NewLine);
                    traceSource.Value.TraceEvent(TraceEventType.Verbose, 0, requestMessage);
                    traceSource.Value.Flush();
                });
            }
        }

        /// <summary>
        /// Logs the HTTP method and masked URI at Information level before the request is sent.
        /// </summary>
        public static void TraceRequest(this RequestOptions requestOptions, HttpRequestMessage request)
        {
            if (requestOptions.IsTracingEnabled)
            {
                TraceSafe(() =>
                {
                    var requestMessage = string.Format(RequestMessageFormat,
                        GetOrSetRequestGuidProperty(request),
                        DateTime.UtcNow, request.Method, StarSensitiveData(request.RequestUri.ToString()), Environment.NewLine);

                    traceSource.Value.TraceInformation(requestMessage);
                    // Flushing after every event pushes the line to the listeners at once rather
                    // than leaving it buffered.
                    traceSource.Value.Flush();
                });
            }

        }

        /// <summary>
        /// Reads the Guid and URI from response.RequestMessage, so the response line carries the
        /// same id as the request line.
        /// </summary>
        public static void TraceResponse(this RequestOptions requestOptions, HttpResponseMessage response)
        {
            if (requestOptions.IsTracingEnabled)
            {
                TraceSafe(() =>
                {
                    var responseMessage = string.Format(ResponseMessageFormat,
                        GetOrSetRequestGuidProperty(response.RequestMessage),
                        DateTime.UtcNow, StarSensitiveData(response.RequestMessage.RequestUri.ToString()),
                        response.StatusCode, Environment.NewLine);
                    traceSource.Value.TraceInformation(responseMessage);
                    
                    traceSource.Value.Flush();
                });
            }            
        }

        /// <summary>
        /// The exception is formatted between two line breaks; string.Format uses its ToString,
        /// which includes the type, message and stack trace.
        /// </summary>
        public static void TraceException(this RequestOptions requestOptions, HttpRequestMessage request, Exception ex)
        {
            if (requestOptions.IsTracingEnabled)
            {
                TraceSafe(() =>
                {

                    var exceptionMessage = string.Format(ExceptionMessageFormat,
                        GetOrSetRequestGuidProperty(request),
                        DateTime.UtcNow, StarSensitiveData(request.RequestUri.ToString()), Environment.NewLine, ex, Environment.NewLine);
                    traceSource.Value.TraceEvent(TraceEventType.Error, 0, exceptionMessage);
                    traceSource.Value.Flush();
                });
            }            
        }

        /// <summary>
        /// Overload for an error known only as text: the message stays on the same line as the
        /// masked URI.
        /// </summary>
        public static void TraceException(
            this RequestOptions requestOptions,
            HttpRequestMessage request, string exceptionMessage)
        {
            if (requestOptions.IsTracingEnabled)
            {
                TraceSafe(() =>
                {
                    var errorMessage = string.Format(ErrorMessageFormat,
                        GetOrSetRequestGuidProperty(request),
                        DateTime.UtcNow, StarSensitiveData(request.RequestUri.ToString()), exceptionMessage,
                        Environment.NewLine);
                    traceSource.Value.TraceEvent(TraceEventType.Error, 0, errorMessage);
                    traceSource.Value.Flush();
                });
            }
        }
        
        /// <summary>
        /// Any exception thrown while formatting or writing, such as from a null RequestUri, is
        /// caught here so the HTTP call is not interrupted by tracing.
        /// </summary>
        private static void TraceSafe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                // Falls back to the global Trace with a category naming the source that failed.
                Trace.WriteLine(ex.ToString(), $"Cannot Log to {TraceSourceName}");
            }
        }
    }
}
