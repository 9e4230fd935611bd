/*
 * An exception that carries only the caller's message.
 */
using System;

namespace ZentaNor.NdClick.Contracts.Infrastructure.Exceptions
{
    public class InvalidRenviDexUser : Exception
    {
        public InvalidRenviDexUser(string message) : base(message)
        {
        }
    }
}
