/*
 * Wraps the outcome of a remote operation as a status, a message and an HTTP status code, and a
 * generic subclass adds a typed result. Extension methods chain steps: each ContinueWith runs the
 * next function only when the current result is successful. Otherwise it passes the failure's
 * status, message and code along, retyped with a default result where the next step expects a
 * different type. ToResult, ToResultOrException and ThrowException turn a finished chain back into
 * a plain value or an exception.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Authentication;
using System.Threading.Tasks;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Exceptions;

namespace ZentaNor.Rest.Contracts.Models
{
    [DataContract]
    public class OperationResult
    {
        public OperationResult()
        {
        }

        public OperationResult(string statusMessage, OperationStatus status)
        {
            Status = status;
            StatusMessage = statusMessage;
        }

        public OperationResult(string statusMessage, OperationStatus status, int httpStatusCode)
        {
            Status = status;
            StatusMessage = statusMessage;
            HttpStatusCode = httpStatusCode;
        }

		/// <summary>
		/// Copies status, message and code only; a null source throws NullReferenceException.
		/// </summary>
		public OperationResult(OperationResult source)
        {
            Status = source.Status;
            StatusMessage = source.StatusMessage;
            HttpStatusCode = source.HttpStatusCode;
        }

        [DataMember]
        public OperationStatus Status { get; set; }

        [DataMember]
        public string StatusMessage { get; set; }

        [DataMember]
        public int HttpStatusCode { get; set; }

        /// <summary>
        /// Depends on Status alone, so a Successful result with HttpStatusCode 0 still counts as
        /// successful.
        /// </summary>
        [IgnoreDataMember]
        public bool IsSuccessful => Status == OperationStatus.Successful;

        /// <summary>
        /// These factories leave HttpStatusCode at 0 and StatusMessage at null.
        /// </summary>
        public static OperationResult<T> Successful<T>() => new OperationResult<T> { Status = OperationStatus.Successful, Result = default};

        public static OperationResult<T> Successful<T>(T value) => new OperationResult<T> {Status = OperationStatus.Successful, Result = value};

        public static OperationResult Successful() => new OperationResult {Status = OperationStatus.Successful};

        /// <summary>
        /// Casting the code to the HttpStatusCode enum gives "[404 NotFound]" for 404, while a code
        /// with no named member, such as 0, prints as the number twice.
        /// </summary>
        public override string ToString() => $"Status:{Status}[{HttpStatusCode} {(HttpStatusCode)HttpStatusCode}] Message:'{StatusMessage ?? "<null>"}'";
    }

    [DataContract]
    public class OperationResult<TResult> : OperationResult
    {
        public OperationResult()
        {
        }

        public OperationResult(OperationResult<TResult> source) : base(source)
        {
            Result = source.Result;
        }

        public OperationResult(OperationResult source, TResult result) : base(source)
        {
            Result = result;
        }

        [DataMember]
        public TResult Result { get; set; }

        /// <summary>
        /// For a non-nullable value type, Result != null is always true, so HasResult then equals
        /// IsSuccessful.
        /// </summary>
        [IgnoreDataMember]
        public bool HasResult => IsSuccessful && Result != null;

        public override string ToString() => $"{base.ToString()} Result:'{Result}'";
    }

    public static class OperationResultExtensions
    {
        public static OperationResult<T> ToOperationResult<T>(this T source) => new OperationResult<T> {Status = OperationStatus.Successful, Result = source};

        /// <summary>
        /// Any non-successful status, Canceled included, yields defaultValue instead of throwing.
        /// </summary>
        public static T ToResult<T>(this OperationResult<T> source, T defaultValue = default)
        {
            return source.IsSuccessful ? source.Result : defaultValue;
        }

        public static T ToResultOrException<T>(this OperationResult<T> source, bool throwCanceledException = false)
        {
            ThrowException(source, throwCanceledException);
            return source.Result;
        }

        /// <summary>
        /// Successful returns at once and Unauthenticated raises AuthenticationException. Canceled
        /// raises TaskCanceledException only when throwCanceledException is true; otherwise it
        /// breaks out of the switch. So a Canceled result with the flag false, like every other
        /// status, ends in NdException with the stored message and code.
        /// </summary>
        public static void ThrowException(this OperationResult source, bool throwCanceledException = false)
        {
            switch (source.Status)
            {
                case OperationStatus.Successful:
                    return;

                case OperationStatus.Unauthenticated:
                    throw new AuthenticationException(source.StatusMessage);

                case OperationStatus.Canceled:
                    if (throwCanceledException)
                        throw new TaskCanceledException();

                    break;
            }

            throw new NdException(source.StatusMessage, null, (HttpStatusCode)source.HttpStatusCode);
        }

        /// <summary>
        /// Keeps the failure's status, message and code but drops the value, so the failure can
        /// flow into a step of another result type.
        /// </summary>
        public static OperationResult<T> ToEmptyResult<T>(this OperationResult source) => new OperationResult<T>(source, default(T));

        public static OperationResult ContinueWith(this OperationResult source, Func<OperationResult> func) => source.IsSuccessful ? func() : source;

        /// <summary>
        /// Returns the same source instance on failure rather than a copy.
        /// </summary>
        public static OperationResult<TResult> ContinueWith<TResult>(this OperationResult source, Func<OperationResult<TResult>> func) => source.IsSuccessful ? func() : source.ToEmptyResult<TResult>();

        /// <summary>
        /// The plain value from func is attached with WithResult, so the source's status, message
        /// and code carry over instead of a fresh Successful.
        /// </summary>
        public static OperationResult<TResult> ContinueWith<TResult>(this OperationResult source, Func<TResult> func) => source.IsSuccessful ? source.WithResult(func()) : source.ToEmptyResult<TResult>();

        /// <summary>
        /// The action runs only on success, but a new untyped copy is returned either way, so
        /// Result is dropped.
        /// </summary>
        public static OperationResult ContinueWith<T>(this OperationResult<T> source, Action<T> action)
        {
            if (source.IsSuccessful)
                action(source.Result);

            return new OperationResult(source);
        }

        public static OperationResult<TResult> ContinueWith<T, TResult>(this OperationResult<T> source, Func<T, OperationResult<TResult>> func) => source.IsSuccessful ? func(source.Result) : source.ToEmptyResult<TResult>();

        public static OperationResult<TResult> ContinueWith<T, TResult>(this OperationResult<T> source, Func<T, TResult> func) => source.IsSuccessful ? source.WithResult(func(source.Result)) : source.ToEmptyResult<TResult>();

        public static OperationResult ContinueWith<T>(this OperationResult<T> source, Func<T, OperationResult> func) => source.IsSuccessful ? func(source.Result) : source;

        /// <summary>
        /// Attaches the result whatever the source's status.
        /// </summary>
        public static OperationResult<TResult> WithResult<TResult>(this OperationResult source, TResult result) => new OperationResult<TResult>(source, result);
        public static OperationResult ContinueWith(this OperationResult source, Func<OperationResult, OperationResult> func) => source.IsSuccessful ? func(source) : source;
    }
}
