/*
 * Decides once, on first read of ArePanelsEnabled, whether Outlook panels are shown. Two things
 * must hold: a product related to a fixed MSI upgrade code must be found, and the panels setting
 * must be explicitly true. Any exception is logged and the answer becomes false. That false is
 * then kept for the life of the instance.
 */
using System;
using System.Text;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.OutlookAddIn.Interfaces;

namespace ZentaNor.Client.OutlookAddIn
{
	public class OutlookPanelsStateChecker : IOutlookPanelsStateChecker
	{
		private const string NDMAIL_UPGRADE_CODE = @"{CB0E1050-23FD-4B86-A488-7A61D7A278C5}";

		private readonly Lazy<bool> arePanelsEnabled;

		private readonly IOutlookPanelsSettingsAdapter outlookPanelsSettingsAdapter;

		private readonly IExceptionLogger exceptionLogger;

		public OutlookPanelsStateChecker(IExceptionLogger exceptionLogger, IOutlookPanelsSettingsAdapter outlookPanelsSettingsAdapter)
		{
			this.exceptionLogger = exceptionLogger;
			this.outlookPanelsSettingsAdapter = outlookPanelsSettingsAdapter;
			arePanelsEnabled = new Lazy<bool>(CheckndMailIsInstalled);
		}

		public bool ArePanelsEnabled => arePanelsEnabled.Value;

		private bool CheckndMailIsInstalled()
		{
			try
			{
				StringBuilder stringBuilder = new StringBuilder(40);

				// The setting is read only if the native lookup at index 0 returns 0. A null
				// setting counts as false.
				return NativeMethods.MsiEnumRelatedProducts(
						NDMAIL_UPGRADE_CODE,
						0,
						0,
						stringBuilder) == 0
					&& (outlookPanelsSettingsAdapter.GetShowOutlookPanels() ?? false);
			}
			catch (Exception ex)
			{
				exceptionLogger.Log(ex, true, false);
				return false;
			}
		}
	}
}
