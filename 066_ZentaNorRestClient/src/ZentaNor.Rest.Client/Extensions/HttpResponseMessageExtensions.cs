/*
 * Reads ZentaNor API answers. ReadContentAs turns a successful body into a value. ToFailedResult
 * turns a failed answer into an OperationResult: it parses the body as an NdError when it can, and
 * GetStatus maps the status code, and for a 400 the server's error code, to an OperationStatus.
 */
using System;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Rest.Client.Extensions
{
    /// <summary>Reads the answers of the ZentaNor API.</summary>
    public static class HttpResponseMessageExtensions
    {
        /// <summary>
        /// With one of these codes a 400 counts as Unauthorized; they are matched exactly, case
        /// included.
        /// </summary>
        private static readonly string[] rejectedGrantErrors = { "invalid_grant", "invalid_client", "unauthorized_client" };

        public static T ReadContentAs<T>(this HttpResponseMessage response)
        {
            // A missing or blank body gives default(T), so null for reference types.
            var content = response.Content?.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            if (string.IsNullOrWhiteSpace(content))
            {
                return default;
            }

            // A string target keeps a body that does not start with a quote as it is, so body abc
            // gives abc. Body "abc" is read as JSON and also gives abc.
            return typeof(T) == typeof(string) && !content.TrimStart().StartsWith("\"")
                ? (T)(object)content
                : JsonConvert.DeserializeObject<T>(content);
        }

        /// <summary>Result of an answer that is not a success: its status, the error the server gives and the HTTP status code.</summary>
        public static OperationResult<T> ToFailedResult<T>(this HttpResponseMessage response)
        {
            var content = response.Content?.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            NdError error = null;
            try
            {
                // A body that fails to parse as NdError throws JsonException, which is caught
                // below and leaves error null.
                error = string.IsNullOrWhiteSpace(content) ? null : JsonConvert.DeserializeObject<NdError>(content);
            }
            catch (JsonException)
            {
                // not an error model: the text of the answer is the message
            }

            // The message prefers the server's Error, then the raw body, then the reason phrase: a
            // 404 with an empty body gets Not Found.
            return new OperationResult<T>
            {
                Status = GetStatus(response.StatusCode, error?.Error),
                StatusMessage = error?.Error ?? (string.IsNullOrWhiteSpace(content) ? response.ReasonPhrase : content),
                HttpStatusCode = (int)response.StatusCode
            };
        }

        private static OperationStatus GetStatus(HttpStatusCode statusCode, string error)
        {
            switch (statusCode)
            {
                case HttpStatusCode.BadRequest:
                    // the token end point rejects a code, a refresh token or the application
                    return Array.IndexOf(rejectedGrantErrors, error) >= 0 ? OperationStatus.Unauthorized : OperationStatus.BadRequest;
                case HttpStatusCode.Unauthorized:
                    return OperationStatus.Unauthenticated;
                case HttpStatusCode.Forbidden:
                    return OperationStatus.AccessDenied;
                case HttpStatusCode.NotFound:
                    return OperationStatus.EntityNotFound;
                case HttpStatusCode.Conflict:
                    return OperationStatus.Conflict;
                case HttpStatusCode.PreconditionFailed:
                    return OperationStatus.PreconditionFailed;
                case HttpStatusCode.RequestEntityTooLarge:
                    return OperationStatus.FileTooBig;
                default:
                    // Unlisted codes of 500 and above give DocumentsServiceAccessFailure; lower
                    // ones, such as 405, give Error.
                    return (int)statusCode >= 500 ? OperationStatus.DocumentsServiceAccessFailure : OperationStatus.Error;
            }
        }
    }
}
