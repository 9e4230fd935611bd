/*
 * Declares one call returning a client API version as a nullable long.
 */
using System;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IDradaZoAPI
    {
        Nullable<long> GetClientApiVersion();
    }
}
