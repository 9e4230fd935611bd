/*
 * Read-only IDispatch result of GetActualTokens, holding an int Result, an access token, a refresh
 * token and an ExpirationDate, which crosses COM as a DATE.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
	[Guid("26A3D746-1F92-4326-A7F4-D53B86EBFE3B")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IExtensibilityTokensInfo
	{
		[DispId(1)]
		int Result { get; }

		[DispId(2)]
		string AccessToken { get; }
		
		[DispId(3)]
		string RefreshToken { get; }
		
		[DispId(4)]
		DateTime ExpirationDate { get; }
	}
}
