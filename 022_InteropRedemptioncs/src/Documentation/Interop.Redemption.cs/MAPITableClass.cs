/*
 * Declares a COM-imported coclass with no managed method bodies; the runtime forwards each call to
 * the registered COM object through the two interfaces it implements. The members make up a row
 * cursor: positioning by first, last, next, previous, index or bookmark, reading one row or a
 * counted batch as VARIANTs, sorting by a property and running an SQL command. Bookmarks are plain
 * integers: CreateBookmark issues one, and GoToBookmark and FreeBookmark take it back.
 */
namespace Redemption
{
    /// <summary>
    /// ComImport and the Guid bind this class to a COM class id, so `new MAPITableClass()` has COM
    /// create the object. FCanCreate marks it as creatable, and ClassInterfaceType.None stops a
    /// class interface from being generated, so callers reach members only through the listed
    /// interfaces.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("A6931B16-90FA-4D69-A49F-3ABFA2C04060")]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public class MAPITableClass : Redemption._IMAPITable, Redemption.MAPITable
    {
        /// <summary>
        /// Each DispId fixes the number used for late-bound IDispatch calls. InternalCall on an
        /// extern method leaves the body to the runtime's COM forwarding.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(((int)(4)))]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GoToFirst();
        
        [global::System.Runtime.InteropServices.DispIdAttribute(((int)(5)))]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GoToLast();
        
        [global::System.Runtime.InteropServices.DispIdAttribute(((int)(6)))]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GoTo([global::System.Runtime.InteropServices.InAttribute()] int Index);
        
        /// <summary>
        /// UnmanagedType.Struct marshals the result as a VARIANT, so the returned object's runtime
        /// type depends on what COM put in it, and callers should check it before casting.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(((int)(7)))]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
        public virtual extern object GetRow();
        
        /// <summary>
        /// Count crosses to COM as a plain int, and the batch comes back as a VARIANT, the same way
        /// GetRow's result does.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(((int)(8)))]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
        public virtual extern object GetRows([global::System.Runtime.InteropServices.InAttribute()] int Count);
        
        /// <summary>
        /// Both arguments travel as VARIANTs. Descending carries OptionalAttribute, so a C# caller
        /// may leave it out; Type.Missing is then passed and the COM object applies its own
        /// default.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(((int)(10)))]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Sort([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Property, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.OptionalAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Descending);
        
        /// <summary>
        /// From here on the DispIds are large values instead of small ordinals. SQLCommand is
        /// marshalled as a BSTR, and the result as an IDispatch pointer that callers use late-bound
        /// or cast to a known interface.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743822)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        public virtual extern object ExecSQL([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string SQLCommand);
        
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743823)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GoToNext();
        
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743824)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GoToPrevious();
        
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743825)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int CreateBookmark();
        
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743826)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GoToBookmark([global::System.Runtime.InteropServices.InAttribute()] int Bookmark);
        
        /// <summary>
        /// FreeBookmark takes the same int that CreateBookmark returned. It pairs with each
        /// CreateBookmark call.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1610743827)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void FreeBookmark([global::System.Runtime.InteropServices.InAttribute()] int Bookmark);
    }
}
