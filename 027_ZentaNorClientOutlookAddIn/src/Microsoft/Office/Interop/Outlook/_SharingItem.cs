/*
 * Declares the part of Outlook's SharingItem COM interface used here, as an embedded interop type
 * matched to Outlook's definition by its Guid and [TypeIdentifier]. It has the members common to
 * Outlook items, such as Parent, Attachments, EntryID, Subject and the save and delete calls. It
 * adds addressing (To, CC, BCC, Recipients), sending state (Sent, SentOn) and BodyFormat. Every
 * member keeps the DispId of the Outlook member it stands for, and string values cross as BSTR.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	[ComImport]
	[TypeIdentifier]
	[Guid("0006302F-0000-0000-C000-000000000046")]
	public interface _SharingItem
	{
		/// <summary>
		/// Parent is marshalled as IDispatch, so it arrives typed as object and needs a cast or
		/// late binding before use.
		/// </summary>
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
		/// SaveAs takes a path and an optional Type VARIANT that callers may leave out.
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

		/// <summary>
		/// BCC, CC and To are read and written as single strings, while Recipients below gives the
		/// collection form.
		/// </summary>
		[DispId(3586)]
		string BCC
		{
			[DispId(3586)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(3586)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(3587)]
		string CC
		{
			[DispId(3587)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(3587)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(63508)]
		Recipients Recipients
		{
			[DispId(63508)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Sent and SentOn are read-only, and SentOn is a DateTime value type, so it never arrives
		/// as null.
		/// </summary>
		[DispId(62466)]
		bool Sent
		{
			[DispId(62466)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(57)]
		DateTime SentOn
		{
			[DispId(57)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(3588)]
		string To
		{
			[DispId(3588)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(3588)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		/// <summary>
		/// BodyFormat is read and written as the OlBodyFormat enum rather than as a string.
		/// </summary>
		[DispId(64073)]
		OlBodyFormat BodyFormat
		{
			[DispId(64073)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(64073)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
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
