/*
 * Declares local COM interop shapes of the Office ribbon and Outlook types that the add-in uses,
 * so that calls can reach the live Office objects. Each interface is marked ComImport and
 * TypeIdentifier and carries the GUID of the matching Office interface, which lets the runtime
 * treat it as that Office type. Each member carries the dispatch id of the COM member it stands
 * for. Strings cross the boundary as BSTRs, and COM objects cross as IDispatch or interface
 * pointers. The three delegates give the Outlook application Quit and ItemSend events a managed
 * handler signature.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable

namespace Microsoft.Office.Core
{
    
    /// <summary>
    /// Ribbon control handed to ribbon callbacks; its members are read-only and resolve through
    /// dispatch ids 1 to 3.
    /// </summary>
    [ComImport()]
    [Guid("000C0395-0000-0000-C000-000000000046")]
    [TypeIdentifier()]
    public interface IRibbonControl
    {
        /// <summary>
        /// Identifier of the control as set in the ribbon XML, marshalled from a BSTR.
        /// </summary>
        [DispId(1)]
        string Id { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] [DispId(1)] get; }
        
        /// <summary>
        /// Object the control is hosted in, such as an explorer or inspector window, returned as a
        /// raw IDispatch object that callers must cast.
        /// </summary>
        [DispId(2)]
        object Context { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.IDispatch)] [DispId(2)] get; }
        
        /// <summary>
        /// Free-form tag string from the ribbon XML, marshalled from a BSTR.
        /// </summary>
        [DispId(3)]
        string Tag { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] [DispId(3)] get; }
    }
    
    /// <summary>
    /// Ribbon object that Office hands to the add-in when the ribbon loads; of its members, only
    /// control invalidation is declared here.
    /// </summary>
    [ComImport()]
    [Guid("000C03A7-0000-0000-C000-000000000046")]
    [TypeIdentifier()]
    public interface IRibbonUI
    {
        /// <summary>
        /// Asks Office to refresh the control whose id is given, so its callbacks run again the
        /// next time it is shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(2)]
        void InvalidateControl([In()] [MarshalAs(UnmanagedType.BStr)] string ControlID);
    }
}

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Outlook address book entry, limited to identity, address and type data plus the hooks to the
    /// Exchange user and to raw MAPI properties.
    /// </summary>
    [TypeIdentifier()]
    [ComImport()]
    [Guid("0006304B-0000-0000-C000-000000000046")]
    public interface AddressEntry
    {
        [DispId(61470)]
        string ID
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(61470)]
            get;
        }
        
        /// <summary>
        /// The only member here with a setter as well as a getter, both under the same dispatch id.
        /// </summary>
        [DispId(12289)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(12289)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(12289)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(12291)]
        string Address
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(12291)]
            get;
        }

        [DispId(12302)]
        string Type
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(12302)]
            get;
        }

        /// <summary>
        /// Returns the Exchange user behind this entry; for entries that are not Exchange users,
        /// Outlook gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(64241)]
        ExchangeUser GetExchangeUser();
        
        [DispId(64242)]
        OlAddressEntryUserType AddressEntryUserType
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(64242)]
            get;
        }

        /// <summary>
        /// MAPI property accessor for the entry, the type that the PropertyAccessor extension
        /// methods read tagged properties from.
        /// </summary>
        [DispId(64253)]
        PropertyAccessor PropertyAccessor
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(64253)]
            get;
        }
    }
    
    /// <summary>
    /// Handler shape for the Outlook application Quit event, taking no arguments.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ApplicationEvents_10_QuitEventHandler")]
    public delegate void ApplicationEvents_10_QuitEventHandler();
    
    /// <summary>
    /// Handler shape for ItemSend; the item arrives as IDispatch, and setting the by-ref Cancel
    /// flag to true stops Outlook from sending it.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ApplicationEvents_11_ItemSendEventHandler")]
    public delegate void ApplicationEvents_11_ItemSendEventHandler([MarshalAs(UnmanagedType.IDispatch)] [In()] object Item, [In()] [Out()] ref bool Cancel);
    
    /// <summary>
    /// Second Quit handler shape, for the same event under a different event interface name.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ApplicationEvents_11_QuitEventHandler")]
    public delegate void ApplicationEvents_11_QuitEventHandler();
}
