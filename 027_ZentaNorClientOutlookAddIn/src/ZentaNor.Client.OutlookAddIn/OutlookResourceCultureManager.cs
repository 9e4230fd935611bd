/*
 * Extends the base culture switch so that this add-in's own resource strings follow the same
 * culture. The base handling runs first, then Resources.Culture is set.
 */
using System.Globalization;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.Client.OutlookAddIn.Properties;

namespace ZentaNor.Client.OutlookAddIn
{
	public class OutlookResourceCultureManager : AddInResourceCultureManagerBase
	{
		public OutlookResourceCultureManager(ILocalizationSettingsAdapter localizationSettingsAdapter)
			: base(localizationSettingsAdapter)
		{
		}

		protected override void SetResourcesCulture(CultureInfo culture)
		{
			base.SetResourcesCulture(culture);

			Resources.Culture = culture;
		}
	}
}
