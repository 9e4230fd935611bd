/*
 * P/Invoke declarations for reading one MAPI property, freeing MAPI memory, and listing Windows
 * Installer products related by an upgrade code.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.OutlookAddIn
{
	internal static class NativeMethods
	{
		public const uint PR_TRANSPORT_MESSAGE_HEADERS = 8192030u;

		public const uint PR_INTERNET_MESSAGE_ID = 271908894u;

		/// <summary>
		/// MAPI allocates the memory returned in ppProp, and it must be released with
		/// MAPIFreeBuffer below.
		/// </summary>
		[DllImport("MAPI32.DLL", CharSet = CharSet.Ansi, EntryPoint = "HrGetOneProp@12")]
		public static extern void HrGetOneProp(nint pmp, uint ulPropTag, out nint ppProp);

		[DllImport("MAPI32.DLL", CharSet = CharSet.Ansi, EntryPoint = "MAPIFreeBuffer@4")]
		public static extern void MAPIFreeBuffer(nint lpBuffer);

		[DllImport("msi.dll", CharSet = CharSet.Unicode)]
		public static extern uint MsiEnumRelatedProducts(string lpUpgradeCode, uint dwReserved, uint iProductIndex, System.Text.StringBuilder lpProductBuf);
	}
}
