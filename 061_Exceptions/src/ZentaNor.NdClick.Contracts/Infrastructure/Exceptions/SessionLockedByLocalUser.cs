/*
 * An exception that carries only the caller's message and no other data.
 */
using System;

namespace ZentaNor.NdClick.Contracts.Infrastructure.Exceptions
{
    public class SessionLockedByLocalUser : Exception
    {
        public SessionLockedByLocalUser(string message) : base(message)
        {
        }
    }
}
