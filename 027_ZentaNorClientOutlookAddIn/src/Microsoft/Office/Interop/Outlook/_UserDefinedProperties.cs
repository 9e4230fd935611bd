/*
 * Declares Outlook's UserDefinedProperties collection as an embedded type. It is enumerable, its
 * default member is Item, and it can add or find a property by name.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	[ComImport]
	[DefaultMember("Item")]
	[TypeIdentifier]
	[Guid("00063047-0000-0000-C000-000000000046")]
	public interface _UserDefinedProperties : IEnumerable
	{
		/// <summary>
		/// DisplayFormat and Formula are optional VARIANT arguments, so a call may give only Name
		/// and Type.
		/// </summary>
		[DispId(102)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		UserDefinedProperty Add([In][MarshalAs(UnmanagedType.BStr)] string Name, [In] OlUserPropertyType Type, [In][Optional][MarshalAs(UnmanagedType.Struct)] object DisplayFormat, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Formula);

		[DispId(103)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		UserDefinedProperty Find([In][MarshalAs(UnmanagedType.BStr)] string Name);
	}
}
