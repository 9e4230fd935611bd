/*
 * Holds one Outlook Application in a static field and resolves entry IDs through its session, so
 * SetOutlookApplication must run before GetOutlookItemByEntryId.
 */
using Microsoft.Office.Interop.Outlook;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
	public class OutlookApplicationHelper
	{
		private static Application outlookApplication;

		public static void SetOutlookApplication(Application application)
		{
			outlookApplication = application;
		}

		public static object GetOutlookItemByEntryId(string entryId)
		{
			return ((_NameSpace)outlookApplication.Session).GetItemFromID(entryId);
		}
	}
}
