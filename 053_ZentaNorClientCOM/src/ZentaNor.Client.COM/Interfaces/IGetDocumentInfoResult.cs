/*
 * Read-only IDispatch result of GetDocumentInfo, holding an int Result, an IDocumentInfo2 and
 * NavigationPath, the property that matches that call's addNavigationPath flag.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
	[Guid("12F6BF2C-8D83-4625-BFE9-CB76C9A2D085")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IGetDocumentInfoResult
	{
		[DispId(1)]
		int Result { get; }

		[DispId(2)]
		IDocumentInfo2 DocumentInfo { get; }

		[DispId(3)]
		string NavigationPath { get; }
	}
}
