/*
 * Managed mirror of the Win32 LSA_OBJECT_ATTRIBUTES structure; field order follows the native
 * layout, so reordering breaks marshaling.
 */
using System;

namespace ZentaNor.LDService.Common.Security.LocalSecurityAuthority
{
    internal struct LSA_OBJECT_ATTRIBUTES
    {
        internal int Length;
        internal IntPtr RootDirectory;
        internal IntPtr ObjectName;
        internal int Attributes;
        internal IntPtr SecurityDescriptor;
        internal IntPtr SecurityQualityOfService;
    }
}
