using System;

namespace ZentaNor.Client.AddIn
{
    /// <summary>
    /// Exception type for unexpected exceptions on updating the footer of a <see cref="IOfficeDocument"/>.
    /// </summary>
    public class UpdateFooterException : Exception
    {
        /// <summary>
        /// innerException must not be null, since its Message becomes this exception's message.
        /// </summary>
        public UpdateFooterException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }
}
