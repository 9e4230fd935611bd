/*
 * Mirror of LSA_UNICODE_STRING; Length and MaximumLength are byte counts, and Buffer marshals as a
 * wide-character string pointer.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.LDService.Common.Security.LocalSecurityAuthority
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct LSA_UNICODE_STRING
    {
        internal ushort Length;
        internal ushort MaximumLength;

        [MarshalAs(UnmanagedType.LPWStr)]
        internal string Buffer;
    }
}
