/*
 * Declares a dispatch-only view of a Word document. It exposes the name, sections, fields,
 * revisions, windows and saved flag, the font-embedding option, and methods to close, activate and
 * export to a fixed format. As with the application view, each call is routed by its DispId
 * through IDispatch.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// DefaultMember("Name") pairs with DispId 0 on Name, so Name is the document's default member.
    /// </summary>
    [DefaultMember("Name"), Guid("0002096B-0000-0000-C000-000000000046"), TypeIdentifier]
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _Document
    {
        [DispId(0)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(15)]
        Sections Sections
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(15)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(20)]
        Fields Fields
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(30)]
        Revisions Revisions
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(30)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Returns the Windows collection declared alongside Window, so a document's window state
        /// or handle is reached by indexing this collection.
        /// </summary>
        [DispId(34)]
        Windows Windows
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(34)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Saved is readable and writable through the same DispId 40.
        /// </summary>
        [DispId(40)]
        bool Saved
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(40)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(40)]
            [param: In]
            set;
        }

        [DispId(50)]
        bool EmbedTrueTypeFonts
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(50)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(50)]
            [param: In]
            set;
        }

        /// <summary>
        /// Shares DispId 1105 with _Application.Quit without clashing, because dispatch ids are
        /// looked up per interface. All three arguments are optional VARIANTs by reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1105)]
        void Close(
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object SaveChanges,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object OriginalFormat,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object RouteDocument);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(113)]
        void Activate();

        /// <summary>
        /// Only OutputFileName and ExportFormat are required. The twelve parameters with
        /// DefaultParameterValue fall back to the stated defaults when omitted, for example From =
        /// 1, To = 1, Range = wdExportAllDocument and OpenAfterExport = false. The last argument is
        /// an optional VARIANT by reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(552)]
        void ExportAsFixedFormat(
            [In, MarshalAs(UnmanagedType.BStr)] string OutputFileName,
            [In] WdExportFormat ExportFormat,
            [In, Optional, DefaultParameterValue(false)] bool OpenAfterExport,
            [In, Optional, DefaultParameterValue(WdExportOptimizeFor.wdExportOptimizeForPrint)] WdExportOptimizeFor OptimizeFor,
            [In, Optional, DefaultParameterValue(WdExportRange.wdExportAllDocument)] WdExportRange Range,
            [In, Optional, DefaultParameterValue(1)] int From,
            [In, Optional, DefaultParameterValue(1)] int To,
            [In, Optional, DefaultParameterValue(WdExportItem.wdExportDocumentContent)] WdExportItem Item,
            [In, Optional, DefaultParameterValue(false)] bool IncludeDocProps,
            [In, Optional, DefaultParameterValue(true)] bool KeepIRM,
            [In, Optional, DefaultParameterValue(WdExportCreateBookmarks.wdExportCreateNoBookmarks)] WdExportCreateBookmarks CreateBookmarks,
            [In, Optional, DefaultParameterValue(true)] bool DocStructureTags,
            [In, Optional, DefaultParameterValue(true)] bool BitmapMissingFonts,
            [In, Optional, DefaultParameterValue(false)] bool UseISO19005_1,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object FixedFormatExtClassPtr);
    }
}
