/*
 * A dual COM interface that COM clients can call. DispIds 1 and 2 fix each method's dispatch
 * number, and the results come back through out parameters.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.OutlookAddIn.Interfaces
{
	[ComVisible(true)]
	[Guid("CC663F60-38AC-4BF9-A8E5-955F6AA88A49")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAddinUtilities
	{
		[DispId(1)]
		void GetFileNameForPrint(string path, string folderPath, out string result);

		[DispId(2)]
		void ConvertEmlToMsg(string path, out string result);
	}
}
