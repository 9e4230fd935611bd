/*
 * Executes a request described by HttpRequestBuilder synchronously over a caller-supplied
 * HttpClient and maps the outcome to an OperationResult. Each execution asks the builder for a new
 * message, sends it, lets the configured response handlers see the answer, then either reads the
 * body through a reader delegate or builds a failed result from the status code and an optional
 * error model. Token cancellation, transport failures and timeouts become result statuses rather
 * than exceptions, while unreadable JSON in a successful answer is rethrown as a DradaZoException.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.Interfaces;

namespace ZentaNor.Rest.Infrastructure.RequestBuilder
{
    /// <summary>
    /// Sends a built request over an <see cref="HttpClient"/> and turns the answer into an <see cref="OperationResult{T}"/>.
    /// </summary>
    public class HttpRequest<TResult> : IRequest<TResult>
    {
        /// <summary>
        /// Shared by every read here: unknown JSON members and nulls are ignored, and enums are
        /// read and written by name instead of number.
        /// </summary>
        internal static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            Converters = { new StringEnumConverter() }
        };

        private readonly HttpRequestBuilder builder;
        private readonly IClientData clientData;

        internal HttpRequest(HttpRequestBuilder builder, IClientData clientData)
        {
            this.builder = builder;
            this.clientData = clientData;
        }

        public OperationResult<TResult> Execute(HttpClient client, CancellationToken token = default)
        {
            // Reads the whole body straight into TResult.
            return Send(client, token, ReadContent<TResult>);
        }

        public OperationResult<TResult> Execute<TResponse>(HttpClient client, Func<TResponse, CancellationToken, TResult> convert, CancellationToken token = default)
        {
            // Reads the body as TResponse and passes it, with the same token, to the converter,
            // whose return value becomes the result.
            return Send(client, token, response => convert(ReadContent<TResponse>(response), token));
        }

        public OperationResult ExecuteToStream(HttpClient client, Stream destination, CancellationToken token = default)
        {
            return Send<object>(client, token, response =>
            {
                // The body is copied to the destination while the response is still open; the
                // result value is always null.
                response.Content.CopyToAsync(destination).ConfigureAwait(false).GetAwaiter().GetResult();
                return null;
            });
        }

        /// <summary>
        /// Common send path: read runs only for a success status, inside the using blocks, so it
        /// can still reach the response content.
        /// </summary>
        private OperationResult<T> Send<T>(HttpClient client, CancellationToken token, Func<HttpResponseMessage, T> read)
        {
            try
            {
                // A new message per call, because a sent HttpRequestMessage cannot be sent again.
                // ResponseHeadersRead returns once headers arrive, so the body is streamed by read
                // rather than buffered first.
                using (var request = builder.CreateMessage())
                using (var response = client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    // Handlers run on every response, failed ones too, and before the status is
                    // checked; a null client data or handler list means none run.
                    foreach (var handler in clientData?.WebResponseHandlers ?? Enumerable.Empty<IWebResponseHandler>())
                    {
                        handler.Handle(response);
                    }

                    // Any status outside 200–299, redirects included, becomes a failed result and
                    // read is never called.
                    if (!response.IsSuccessStatusCode)
                    {
                        return GetFailedResult<T>(response);
                    }

                    try
                    {
                        // The status code is kept on the successful result as well.
                        return new OperationResult<T>
                        {
                            Status = OperationStatus.Successful,
                            HttpStatusCode = (int)response.StatusCode,
                            Result = read(response)
                        };
                    }
                    catch (JsonException exception)
                    {
                        // Only JSON errors from read are wrapped; the wrapping exception keeps the
                        // request URI and status code and is not turned into a result.
                        throw new DradaZoException($"The answer of {request.RequestUri} could not be read.", (int)response.StatusCode, exception);
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                // Counts as canceled only when the caller's token was canceled; other
                // cancellations fall through to the next catch.
                return new OperationResult<T> { Status = OperationStatus.Canceled, StatusMessage = "The request was canceled." };
            }
            catch (Exception exception) when (exception is HttpRequestException || exception is WebException || exception is TaskCanceledException)
            {
                // An HttpClient timeout surfaces as TaskCanceledException without the token being
                // canceled, so it lands here as a connection issue; the innermost exception's
                // message is reported.
                return new OperationResult<T> { Status = OperationStatus.ConnectionIssue, StatusMessage = exception.GetBaseException().Message };
            }
        }

        private static T ReadContent<T>(HttpResponseMessage response)
        {
            // A missing content or a blank body yields default: null for reference types, 0 or
            // false for value types.
            var content = response.Content?.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            if (string.IsNullOrWhiteSpace(content))
            {
                return default;
            }

            // For string results, a body that does not begin with a quote is returned as raw text:
            // abc gives "abc", while "abc" in quotes is parsed as JSON and also gives abc.
            if (typeof(T) == typeof(string) && !content.TrimStart().StartsWith("\""))
            {
                return (T)(object)content;
            }

            // Anything else is parsed with the shared settings; a JSON error here is wrapped by
            // Send.
            return JsonConvert.DeserializeObject<T>(content, SerializerSettings);
        }

        private static OperationResult<T> GetFailedResult<T>(HttpResponseMessage response)
        {
            // The body is read fully here so its text can serve as the message when it is not an
            // error model.
            var content = response.Content?.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            NdError error = null;
            try
            {
                // A blank body is not parsed, leaving error null.
                error = string.IsNullOrWhiteSpace(content) ? null : JsonConvert.DeserializeObject<NdError>(content, SerializerSettings);
            }
            catch (JsonException)
            {
                // not an error model: the text of the answer is the message
            }

            // Message order: the model's Error text, else the raw body, else the reason phrase; a
            // 404 with an empty body thus reports the response's ReasonPhrase.
            return new OperationResult<T>
            {
                Status = GetStatus(response.StatusCode, error?.Conflict),
                StatusMessage = error?.Error ?? (string.IsNullOrWhiteSpace(content) ? response.ReasonPhrase : content),
                HttpStatusCode = (int)response.StatusCode
            };
        }

        internal static OperationStatus GetStatus(HttpStatusCode statusCode, NdConflictType? conflictType)
        {
            // Matched on the numeric code so the TooManyRequests value, which is not in
            // HttpStatusCode's list, can share a case.
            switch ((int)statusCode)
            {
                case 400:
                    return OperationStatus.BadRequest;
                case 401:
                    return OperationStatus.Unauthenticated;
                case 403:
                    return OperationStatus.AccessDenied;
                case 404:
                    return OperationStatus.EntityNotFound;
                case 409:
                    // 409 is refined by the conflict type from the error model; a null type gives
                    // the plain Conflict status.
                    return GetConflictStatus(conflictType);
                case 412:
                    return OperationStatus.PreconditionFailed;
                case 413:
                    return OperationStatus.FileTooBig;
                case 415:
                    return OperationStatus.UnsupportedMediaType;
                case (int)AdditionalHttpStatusCodes.TooManyRequests:
                case 502:
                case 503:
                case 504:
                    return OperationStatus.ServerUnavailable;
                default:
                    // Remaining codes split at 500: 500 or 501 give ServerError, while 405 or a
                    // 302 redirect give Error.
                    return (int)statusCode >= 500 ? OperationStatus.ServerError : OperationStatus.Error;
            }
        }

        private static OperationStatus GetConflictStatus(NdConflictType? conflictType)
        {
            // Each listed conflict type maps to its own status; null or any other type gives
            // Conflict.
            switch (conflictType)
            {
                case NdConflictType.Hold:
                    return OperationStatus.ConflictHold;
                case NdConflictType.CheckedOut:
                    return OperationStatus.ConflictCheckedOut;
                case NdConflictType.Locked:
                    return OperationStatus.ConflictLocked;
                case NdConflictType.Signed:
                    return OperationStatus.ConflictSigned;
                case NdConflictType.Archived:
                    return OperationStatus.ConflictArchived;
                case NdConflictType.Email:
                    return OperationStatus.ConflictEmail;
                case NdConflictType.Limit:
                    return OperationStatus.ConflictLimit;
                case NdConflictType.NonEditable:
                    return OperationStatus.ConflictNonEditable;
                case NdConflictType.DeletionsAreNotPermitted:
                    return OperationStatus.ConflictDeletionsAreNotPermitted;
                case NdConflictType.DocumentLocked:
                    return OperationStatus.ConflictDocumentLocked;
                default:
                    return OperationStatus.Conflict;
            }
        }
    }
}
