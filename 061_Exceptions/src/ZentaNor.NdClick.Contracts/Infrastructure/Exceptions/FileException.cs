/*
 * An exception that carries an ErrorCode with its message; the code is set at construction and
 * read back through the property.
 */
using System;
using ZentaNor.NdClick.Contracts.Enums;

namespace ZentaNor.NdClick.Contracts.Infrastructure.Exceptions
{
    public class FileException : Exception
    {
        public FileException(string message, ErrorCode errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ErrorCode ErrorCode { get; }
    }
}
