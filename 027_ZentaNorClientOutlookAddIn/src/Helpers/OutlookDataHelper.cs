/*
 * Wraps calls into the Outlook object model: a generic retry helper for data reads, plus checks of
 * the account type and the Exchange connection mode. The account lookups collect the COM objects
 * they touch into a list and release that list in a finally block. Both lookups log and swallow
 * errors and then return a fixed fallback value.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Client.OutlookAddIn.Properties;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
	public class OutlookDataHelper : IOutlookDataHelper
	{
		public const int MapiNoCache = 0x200;
		public const int MapiBestAccess = 0x10;

		private const int MaxRetryCount = 5;
		private const string PrInternerMessageIdW = @"http://schemas.microsoft.com/mapi/proptag/0x1035001F";
		private const string MessageIdHeaderName = "Message-ID:";
		private const string EmailHeaderProperty = @"http://schemas.microsoft.com/mapi/proptag/0x007D001E";

		private const int MapiEmailNotFoundErrorCode = -2147221233;

		private readonly IExceptionLogger exceptionLogger;
		private readonly IMessageProvider messageProvider;
		private readonly IMarshalWrapper marshalWrapper;

		public OutlookDataHelper(IExceptionLogger exceptionLogger, IMessageProvider messageProvider, IMarshalWrapper marshalWrapper)
		{
			this.exceptionLogger = exceptionLogger;
			this.messageProvider = messageProvider;
			this.marshalWrapper = marshalWrapper;
		}

		/// <summary>
		/// Each failure is logged and the call is retried by recursion; starting at retryIndex 0,
		/// the delegate runs at most six times (indexes 0 to 5). After the last failure it shows an
		/// error and returns default(T), or rethrows when showMessageIfFailed is false.
		/// </summary>
		public T RetrieveOutlookData<T>(Func<T> functionToRetrieveData, int retryIndex = 0, bool showMessageIfFailed = true)
		{
			try
			{
				return functionToRetrieveData();
			}
			catch (Exception exception)
			{
				exceptionLogger.Log(exception, true, false);
				if (retryIndex < MaxRetryCount)
				{
					return RetrieveOutlookData(functionToRetrieveData, ++retryIndex, showMessageIfFailed);
				}

				if (showMessageIfFailed)
				{
					messageProvider.ShowError(Resources.OutlookCommunicationError, false, false);
					return default(T);
				}

				throw;
			}
		}

		public NameSpace GetOutlookApplicationSession()
		{
			return Globals.ThisAddIn.Application.Session;
		}

		/// <summary>
		/// Any cached-connected mode or online mode counts as connected. Because the lookup falls
		/// back to olCachedConnectedFull on error or when nothing matches, those cases also report
		/// true.
		/// </summary>
		public bool IsOutlookConnectedToExchange()
		{
			var exchangeMode = GetDefaultOutlookAccountExchangeConnectionMode();
			return exchangeMode == OlExchangeConnectionMode.olCachedConnectedFull ||
			       exchangeMode == OlExchangeConnectionMode.olCachedConnectedDrizzle ||
			       exchangeMode == OlExchangeConnectionMode.olCachedConnectedHeaders ||
			       exchangeMode == OlExchangeConnectionMode.olOnline;
		}

		public bool IsExchangeAccount()
		{
			return GetAccountType() == OlAccountType.olExchange;
		}

		/// <summary>
		/// Picks the account whose delivery store has the same StoreID as the store of the folder
		/// shown in the active explorer; no match or any exception yields olOtherAccount.
		/// </summary>
		private OlAccountType GetAccountType()
		{
			var acls = new List<object>();
			try
			{
				var session = GetOutlookApplicationSession();
				acls.Add(session);
				var deliveryStore = session.Application.ActiveExplorer().CurrentFolder.Store;
				foreach (var account in session.Accounts)
				{
					acls.Add(account);
					if (account is Account acl && string.Equals(acl.DeliveryStore.StoreID, deliveryStore.StoreID))
					{
						return acl.AccountType;
					}
				}
			}
			catch (Exception exception)
			{
				exceptionLogger.Log(exception, true, false);
			}
			finally
			{
				marshalWrapper.ReleaseComObjects(acls, true);
			}

			return OlAccountType.olOtherAccount;
		}


		/// <summary>
		/// Matches accounts to the default store by display name rather than by store ID.
		/// </summary>
		private OlExchangeConnectionMode GetDefaultOutlookAccountExchangeConnectionMode()
		{
			var acls = new List<object>();
			try
			{
				var session = GetOutlookApplicationSession();
				acls.Add(session);

				var defaultStore = session.DefaultStore;
				acls.Add(defaultStore);

				foreach (var account in session.Accounts)
				{
					acls.Add(account);
					if (account is Account acl && acl.DisplayName == defaultStore.DisplayName)
					{
						return acl.ExchangeConnectionMode;
					}
				}
			}
			catch (Exception exception)
			{
				exceptionLogger.Log(exception, true, false);
			}
			finally
			{
				marshalWrapper.ReleaseComObjects(acls, true);
			}

			return OlExchangeConnectionMode.olCachedConnectedFull;
		}
	}
}
