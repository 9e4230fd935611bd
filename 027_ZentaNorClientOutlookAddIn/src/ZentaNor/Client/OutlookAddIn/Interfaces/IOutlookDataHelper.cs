/*
 * Retrieves Outlook data through a delegate, with a retry index and a failure-message option. It
 * also reports the session and the Exchange connection state.
 */
using Microsoft.Office.Interop.Outlook;
using System;

namespace ZentaNor.Client.OutlookAddIn.Interfaces
{
	public interface IOutlookDataHelper
	{
		T RetrieveOutlookData<T>(Func<T> functionToRetrieveData, int retryIndex = 0, bool showMessageIfFailed = true);

		NameSpace GetOutlookApplicationSession();

		bool IsOutlookConnectedToExchange();

		bool IsExchangeAccount();
	}
}
