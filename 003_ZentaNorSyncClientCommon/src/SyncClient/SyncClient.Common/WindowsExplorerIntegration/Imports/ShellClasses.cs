/*
 * Declares COM interfaces for Shell automation objects: folders, folder items, item collections
 * and shell links. Every member is bound by DispId, strings cross as BSTR and optional arguments
 * as VARIANT. TypeIdentifier makes each interface type-equivalent with any other declaration
 * carrying the same GUID.
 */
namespace Shell32
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// DefaultMember makes Title the default member. Items returns the folder's contents as a
    /// FolderItems collection.
    /// </summary>
    [ComImport, Guid("BBCBDE60-C3FF-11CE-8350-444553540000"), DefaultMember("Title"), TypeIdentifier]
    public interface Folder
    {
        [DispId(0)]
        string Title { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get;  }

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020004)] [return: MarshalAs(UnmanagedType.Interface)]
        FolderItems Items();
    }

    /// <summary>
    /// Title is declared again because a .NET COM interface does not take its base interface's
    /// slots from the inherited declaration. Self returns a FolderItem.
    /// </summary>
    [ComImport, DefaultMember("Title"), Guid("F0D2D8EF-3890-11D2-BF8B-00C04FB93661"), TypeIdentifier]
    public interface Folder2 : Folder
    {
        [DispId(0)]
        string Title { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get;  }

        [DispId(0x60030000)]
        FolderItem Self { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030000)] [return: MarshalAs(UnmanagedType.Interface)] get;  }
    }

    [DefaultMember("Name"), Guid("FAC32C80-CBE4-11CE-8350-444553540000"), TypeIdentifier, ComImport]
    public interface FolderItem
    {
        [DispId(0)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [param: In, MarshalAs(UnmanagedType.BStr)] set;  }

        /// <summary>
        /// GetLink comes back as a plain object marshaled from IDispatch, so it must be cast to a
        /// typed interface such as IShellLinkDual2 before its members can be used.
        /// </summary>
        [DispId(0x60020005)]
        object GetLink { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020005)] [return: MarshalAs(UnmanagedType.IDispatch)] get;  }

        /// <summary>
        /// The verb is an optional VARIANT, so it can be left out of the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020010)]
        void InvokeVerb([Optional, In, MarshalAs(UnmanagedType.Struct)] object vVerb);
    }

    /// <summary>
    /// Deriving from IEnumerable lets callers use foreach, with the runtime bridging to the COM
    /// collection's enumerator. Item takes an optional VARIANT index.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("744129E0-CBE5-11CE-8350-444553540000")]
    public interface FolderItems : IEnumerable
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x60020003), MethodImpl(MethodImplOptions.InternalCall)]
        FolderItem Item([Optional, In, MarshalAs(UnmanagedType.Struct)] object index);
    }

    [ComImport, TypeIdentifier, Guid("317EE249-F12E-11D2-B1E4-00C04F8EEB3E")]
    public interface IShellLinkDual2 : IShellLinkDual
    {
        [DispId(0x60020000)]
        string Path { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020000)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020000)] [param: In, MarshalAs(UnmanagedType.BStr)] set;  }

        [DispId(0x60020002)]
        string Description { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020002)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020002)] [param: In, MarshalAs(UnmanagedType.BStr)] set;  }

        /// <summary>
        /// SetIconLocation takes a BSTR and an int index, and Save takes one optional VARIANT
        /// argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000e)]
        void SetIconLocation([In, MarshalAs(UnmanagedType.BStr)] string bs, [In] int iIcon);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000f)]
        void Save([Optional, In, MarshalAs(UnmanagedType.Struct)] object vWhere);
    }
}
