/*
 * Declares the combinable handler flags (each a distinct power of two, so they combine bitwise)
 * and an internal transfer direction.
 */
using System;

namespace ZentaNor.Rest.ContentServerHandler
{
    [Flags]
    public enum ContentServerDelegatingHandlerOptions
    {
        None = 0,
        TracingEnabled = 1,
        InfoRequestRequired = 2,
        NewVersionSpecificRetryCallRequired = 4,
        DoNotRetryOriginalRequestOnError = 8
    }
    internal enum ContentServerOperation
    {
        None,
        Download,
        Upload
    }
}
