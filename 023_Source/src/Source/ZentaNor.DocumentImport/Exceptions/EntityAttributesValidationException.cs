/*
 * Exception that carries the attribute validation errors behind a failure, with a message that
 * lists them. Only the two constructors that take errors fill ValidationErrors. The others leave
 * it null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ZentaNor.DocumentImport.Exceptions
{
    internal class EntityAttributesValidationException : Exception
    {
        public EntityAttributesValidationException()
        {
        }

        /// <summary>
        /// The sequence is enumerated twice, once for the message and once for the list, so a
        /// lazily built sequence runs twice.
        /// </summary>
        public EntityAttributesValidationException(IEnumerable<ValidationError> validationErrors)
            : base("Validation failed. Errors:" + Environment.NewLine + string.Join(Environment.NewLine, validationErrors
                                                     .Select(e => e.ToString())))
        {
            ValidationErrors = new List<ValidationError>(validationErrors);
        }

        /// <summary>
        /// The message names only this one error's property, expected value and actual value.
        /// </summary>
        public EntityAttributesValidationException(ValidationError error)
            : base($"Validation failed for property {error.PropertyName}. Expected '{error.ExpectedValue}'. Got '{error.ActualValue}'.")
        {
            ValidationErrors = new List<ValidationError>
            {
                error
            };
        }

        public EntityAttributesValidationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected EntityAttributesValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public List<ValidationError> ValidationErrors { get; }
    }
}
