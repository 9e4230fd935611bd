/*
 * Declares COM interop shapes for Word windows: a window-state enum, one window and the window
 * collection. Both interfaces are dispatch-only COM imports, so every call goes through IDispatch
 * using the DispId on the member. TypeIdentifier lets the runtime treat each type as equivalent to
 * a type with the same identity in another assembly.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// These values cross COM as plain integers, so each must equal the number Word uses for that
    /// state.
    /// </summary>
    [Guid("458C4ACC-B973-3A1A-8E72-F3361D5D9F55"), TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdWindowState")]
    public enum WdWindowState
    {
        wdWindowStateNormal = 0,
        wdWindowStateMaximize = 1,
        wdWindowStateMinimize = 2,
    }

    /// <summary>
    /// Caption carries DispId 0, the dispatch default member, which matches
    /// DefaultMember("Caption"). Its string is marshalled as a BSTR in both directions.
    /// </summary>
    [DefaultMember("Caption"), Guid("00020962-0000-0000-C000-000000000046"), TypeIdentifier]
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Window
    {
        [DispId(0)]
        string Caption
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(11)]
        WdWindowState WindowState
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
            [param: In]
            set;
        }

        /// <summary>
        /// Read-only; the handle comes back as a 32-bit int.
        /// </summary>
        [DispId(39)]
        int Hwnd
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(39)]
            get;
        }
    }

    [Guid("00020961-0000-0000-C000-000000000046"), TypeIdentifier]
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Windows : IEnumerable
    {
        [DispId(2)]
        int Count
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
            get;
        }

        /// <summary>
        /// The index is marshalled as a VARIANT, so whatever object is passed is packed into one.
        /// DispId 0 makes this indexer the collection's default member.
        /// </summary>
        [DispId(0)]
        Window this[[In, MarshalAs(UnmanagedType.Struct)] object Index]
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
