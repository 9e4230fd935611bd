/*
 * Declares a dispatch-only view of Word's application object. It exposes the name, document
 * collection, visibility, options and alert level, plus quitting, activating and running macros.
 * Every member is reached through IDispatch by its DispId, so member order here does not affect
 * calls, but each DispId must match the one Word uses for that member or the wrong member runs.
 * The methods are InternalCall, so the runtime supplies their bodies as COM calls.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Name has DispId 0, which makes it the default member named in DefaultMember("Name").
    /// </summary>
    [DefaultMember("Name"), Guid("00020970-0000-0000-C000-000000000046"), TypeIdentifier]
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _Application
    {
        [DispId(0)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Documents, like Options, is returned as a COM interface pointer and wrapped by the
        /// runtime.
        /// </summary>
        [DispId(6)]
        Documents Documents
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Visible can be both read and set, each through DispId 23.
        /// </summary>
        [DispId(23)]
        bool Visible
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(23)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(23)]
            [param: In]
            set;
        }

        [DispId(93)]
        Options Options
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(93)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The alert level crosses COM as the integer value of WdAlertLevel, in both directions.
        /// </summary>
        [DispId(94)]
        WdAlertLevel DisplayAlerts
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(94)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(94)]
            [param: In]
            set;
        }

        /// <summary>
        /// All three arguments are optional VARIANTs passed by reference. A C# caller may omit them
        /// in a COM call, and they are then sent as missing values.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1105)]
        void Quit(
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object SaveChanges,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object OriginalFormat,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object RouteDocument);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(385)]
        void Activate();

        /// <summary>
        /// Takes the macro name as a BSTR and up to 30 optional VARIANT arguments by reference.
        /// Arguments a caller leaves out are sent as missing. The macro's return value comes back
        /// as a VARIANT unpacked into object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(445)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Run(
            [In, MarshalAs(UnmanagedType.BStr)] string MacroName,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg1,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg2,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg3,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg4,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg5,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg6,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg7,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg8,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg9,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg10,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg11,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg12,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg13,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg14,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg15,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg16,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg17,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg18,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg19,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg20,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg21,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg22,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg23,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg24,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg25,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg26,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg27,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg28,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg29,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object varg30);
    }
}
