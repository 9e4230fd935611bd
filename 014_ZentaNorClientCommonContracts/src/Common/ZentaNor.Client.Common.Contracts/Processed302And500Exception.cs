/*
 * An AggregateException subtype built from a message and one inner exception, adding no members of
 * its own.
 */
using System;

namespace ZentaNor.Client.Common.Contracts
{
    public class Processed302And500Exception : AggregateException
    {
        public Processed302And500Exception(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
