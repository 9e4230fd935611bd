using System;

namespace ZentaNor.EmailManagement.FilingIndicator
{
    /// <summary>
    /// Encapsulates the success/failure state of a filing indicator operation,
    /// together with any exception that was thrown during processing.
    /// </summary>
    public class OperationResult
    {
        /// <summary>
        /// True if the operation completed without error; false otherwise.
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// The exception thrown during the operation, if any.
        /// </summary>
        public Exception Exception { get; set; }
    }
}
