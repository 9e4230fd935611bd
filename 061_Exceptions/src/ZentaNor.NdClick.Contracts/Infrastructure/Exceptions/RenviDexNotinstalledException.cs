/*
 * Defines an exception that carries either a text message or an AskLater flag for the catcher to
 * read.
 */
using System;

namespace ZentaNor.NdClick.Contracts.Infrastructure.Exceptions
{
    public class RenviDexNotinstalledException : Exception
    {
        public bool AskLater { get; set; }
        public RenviDexNotinstalledException()
        {
            
        }
        public RenviDexNotinstalledException(string message) : base(message)
        {

        }
        /// <summary>
        /// Sets only the flag and leaves Message at the base default; other constructors leave
        /// AskLater false.
        /// </summary>
        public RenviDexNotinstalledException(bool askLater)
        {
            AskLater = askLater;
        }
    }
}
