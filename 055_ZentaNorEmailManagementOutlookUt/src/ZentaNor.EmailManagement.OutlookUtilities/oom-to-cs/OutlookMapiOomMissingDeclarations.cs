/*
 * Declares the Outlook user-property collection and single-property COM interfaces. Each is
 * matched to its COM type by GUID and called through the listed dispatch IDs. TypeIdentifier lets
 * these declarations count as the same types when they are embedded in other assemblies.
 * UserProperties.Add or Find returns a UserProperty, whose Value can then be read, written or
 * removed with Delete.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook {
    /// <summary>
    /// Deriving from IEnumerable lets foreach walk the item's user properties through the COM
    /// enumerator.
    /// </summary>
    [ComImport]
    [Guid("0006303D-0000-0000-C000-000000000046")]
    [DefaultMember("Item")]
    [TypeIdentifier]
    public interface UserProperties : IEnumerable
    {
        [DispId(80)]
        int Count { [DispId(80), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(102)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        UserProperty Add(
            [In, MarshalAs(UnmanagedType.BStr)] string Name,
            [In] OlUserPropertyType Type,
            [In, MarshalAs(UnmanagedType.Struct), Optional] object AddToFolderFields,
            [In, MarshalAs(UnmanagedType.Struct), Optional] object DisplayFormat);

        /// <summary>
        /// The Optional object parameters marshal as VARIANTs, so a caller may omit them and let
        /// the COM side apply its own default.
        /// </summary>
        [DispId(103)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        UserProperty Find([In, MarshalAs(UnmanagedType.BStr)] string Name, [In, MarshalAs(UnmanagedType.Struct), Optional] object Custom);

        /// <summary>
        /// Remove takes a position in the collection rather than a property name.
        /// </summary>
        [DispId(82)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Remove([In] int Index);
    }

    [ComImport]
    [DefaultMember("Value")]
    [Guid("00063042-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface UserProperty
    {
        /// <summary>
        /// Dispatch ID 0 makes Value the default property, matching the DefaultMember attribute on
        /// the interface.
        /// </summary>
        [DispId(0)]
        object Value { [DispId(0), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Struct)] get; [DispId(0), MethodImpl(MethodImplOptions.InternalCall)][param: In, MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(108)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Delete();
    }
}
