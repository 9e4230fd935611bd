/*
 * Tells whether an exception is an NdException, or an AggregateException directly holding one,
 * whose StatusCode is 500, 301 or 302. Any other exception, including a null receiver, gives
 * false.
 */
using ZentaNor.Rest.Contracts.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace ZentaNor.Client.Common.Contracts.Infrastructure
{
    public static class ExceptionExtensions
    {
        private static readonly List<HttpStatusCode> suppressedHttpStatusCodes = new List<HttpStatusCode>()
        {
            HttpStatusCode.InternalServerError,
            HttpStatusCode.MovedPermanently,
            HttpStatusCode.MovedPermanently,
            HttpStatusCode.Found
        };

        public static bool IsNdExceptionWithSuppressedHttpStatus(this Exception e)
        {
            if (e is NdException ne)
                return suppressedHttpStatusCodes.Contains(ne.StatusCode);

            // Only the aggregate's direct inner exceptions are checked, so nested aggregates are
            // not unwrapped.
            if (e is AggregateException ae)
                return ae.InnerExceptions.OfType<NdException>().Any(ex => suppressedHttpStatusCodes.Contains(ex.StatusCode));

            return false;
        }
    }
}
