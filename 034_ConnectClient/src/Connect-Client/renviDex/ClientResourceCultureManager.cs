/*
 * Pushes one culture into the resource classes of six assemblies, so localized strings from the
 * client, business logic, common, contracts, presentation and REST layers switch together.
 */
using System.Globalization;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client
{
	public class ClientResourceCultureManager : ResourceCultureManager
	{
		public ClientResourceCultureManager(ILocalizationSettingsAdapter localizationSettingsAdapter) : base(localizationSettingsAdapter)
		{
		}

		/// <summary>
		/// Any resource class missing from this list keeps its previous culture, so a newly
		/// localized assembly has to be added here.
		/// </summary>
		protected override void SetResourcesCulture(CultureInfo culture)
		{
			Client.Properties.Resources.Culture = culture;
			BusinessLogic.Properties.Resources.Culture = culture;
			Common.Properties.Resources.Culture = culture;
			Common.Contracts.Properties.Resources.Culture = culture;
			Presentation.Properties.Resources.Culture = culture;
			Rest.Infrastructure.Properties.Resources.Culture = culture;
		}
	}
}
