using System;
using System.Collections;

namespace DecoratorAddin.Decorators
{
    /// <summary>
    /// Being a Hashtable, it can hold a decorator's own keyed state across attempts next to the
    /// typed properties. Those keys and values are not type-checked.
    /// </summary>
    public class RetryContext : Hashtable
    {
        public RetryContext()
        {
            
        }

        /// <summary>
        /// How many times the method was called. Always 1 on the first retry
        /// </summary>
        public int RetryCount { get; set; }

        /// <summary>
        /// If the last invocation threw an exception, it will be stored here.
        /// Calling OnEntry skips the invocation because due to the exception, meaning
        /// when the first OnEntry call is made, this value is null
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// If the method returns a value (non Task) it is stored here. Calls to OnEntry will skip the 
        /// invocation meaning that when called on the first retry, this value will be null
        /// </summary>
        public object ExecutionResult { get; set; }
    }
}
