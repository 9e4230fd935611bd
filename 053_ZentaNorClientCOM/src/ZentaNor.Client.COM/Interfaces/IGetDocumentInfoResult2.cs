/*
 * Read-only IDispatch result shared by GetDocumentInfo2 and GetWebDocumentInfo, holding an int
 * Result and an IDocumentInfo3 but no NavigationPath.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
	[Guid("E13327A0-EB2C-49F5-A2E2-E3F00D14DAB1")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IGetDocumentInfoResult2
	{
		[DispId(1)]
		int Result { get; }

		[DispId(2)]
		IDocumentInfo3 DocumentInfo { get; }
	}
}
