/*
 * Interop struct holding one SID pointer, as returned by LSA account enumeration.
 */
using System;

namespace ZentaNor.LDService.Common.Security.LocalSecurityAuthority
{
    internal struct LSA_ENUMERATION_INFORMATION
    {
        internal IntPtr PSid;
    }
}
