/*
 * Lazily builds a single OutlookUtilities, wired to a new RedemptionManager, for each factory
 * instance and returns that same object on every later read.
 */
namespace ZentaNor.EmailManagement.OutlookUtilities
{
	public class OutlookUtilitiesFactory : IOutlookUtilitiesFactory
	{
		#region Fields

		private static readonly object lockerForGettingInstance = new object();

		private IOutlookUtilities outlookUtilities;

		#endregion

		#region Properties

		public IOutlookUtilities OutlookUtilitiesInstance
		{
			get
			{
				if (outlookUtilities == null)
				{
					// Double-checked locking is used here; the lock object is static, so all
					// factories share it.
					lock (lockerForGettingInstance)
					{
						if (outlookUtilities == null)
						{
							outlookUtilities = new OutlookUtilities(new RedemptionManager());
						}
					}
				}
				return outlookUtilities;
			}
		}

		#endregion
	}
}
