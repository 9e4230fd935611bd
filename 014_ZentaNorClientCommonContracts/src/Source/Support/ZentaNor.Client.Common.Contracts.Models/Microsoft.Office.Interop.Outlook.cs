/*
 * Declares the COM interface for a user property with one Value member. DispId 0 and DefaultMember
 * make Value the default property, and get and set marshal it as a VARIANT. ComImport, Guid and
 * TypeIdentifier let the type match an equivalent interop type.
 */
namespace Microsoft.Office.Interop.Outlook {
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [Guid("00063042-0000-0000-C000-000000000046")]
    [TypeIdentifier()]
    [DefaultMember("Value")]
    [ComImport()]
    public interface UserProperty {
        
        [DispId(0)]
        object Value {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}
