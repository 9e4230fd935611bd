/*
 * Declares part of Outlook's ReportItem COM interface as a type embedded in this assembly.
 * [TypeIdentifier] together with the Guid lets the runtime treat it as the same type as Outlook's
 * own definition, so an item obtained from Outlook can be cast to it. Each member carries the
 * DispId of the Outlook member it stands for, and strings cross as BSTR.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	[ComImport]
	[TypeIdentifier]
	[Guid("00063026-0000-0000-C000-000000000046")]
	public interface _ReportItem
	{
		[DispId(61441)]
		object Parent
		{
			[DispId(61441)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			get;
		}

		[DispId(63509)]
		Attachments Attachments
		{
			[DispId(63509)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(12295)]
		DateTime CreationTime
		{
			[DispId(12295)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(61470)]
		string EntryID
		{
			[DispId(61470)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// Subject is the only writable property in this interface, and it is marshalled as BSTR in
		/// both directions.
		/// </summary>
		[DispId(55)]
		string Subject
		{
			[DispId(55)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(55)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(61514)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Delete();

		[DispId(61512)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Save();

		/// <summary>
		/// Type is optional and marshalled as a VARIANT, so a caller may pass only Path.
		/// </summary>
		[DispId(61521)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SaveAs([In][MarshalAs(UnmanagedType.BStr)] string Path, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Type);

		[DispId(64253)]
		PropertyAccessor PropertyAccessor
		{
			[DispId(64253)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(64629)]
		string ConversationID
		{
			[DispId(64629)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
	}
}
