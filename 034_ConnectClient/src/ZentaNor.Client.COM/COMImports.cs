/*
 * Declares COM interfaces for the Office add-in collection and its entries, matched to the Office
 * types by GUID through TypeIdentifier instead of through a referenced interop assembly.
 * COMAddIns.Item returns a COMAddIn, whose Description and Object are then read or written by
 * dispatch id.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
	[ComImport]
	[Guid("000C033A-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[DefaultMember("Description")]
	public interface COMAddIn : _IMsoDispObj
	{
		[DispId(0)]
		string Description
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(7)]
		object Object
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(7)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(7)]
			[param: In]
			[param: MarshalAs(UnmanagedType.IDispatch)]
			set;
		}
	}

	[ComImport]
	[Guid("000C0339-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[DefaultMember("Item")]
	public interface COMAddIns : _IMsoDispObj, System.Collections.IEnumerable
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0)]
		[return: MarshalAs(UnmanagedType.Interface)]
		COMAddIn Item([In][MarshalAs(UnmanagedType.Struct)] ref object Index);
	}
}
