/*
 * Extends the shared resource culture manager so that a culture change reaches each resource class
 * listed below.
 */
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.Client.Common.Infrastructure;
using System.Globalization;

namespace ZentaNor.Client.AddIn
{
    public abstract class AddInResourceCultureManagerBase : ResourceCultureManager
    {
        protected AddInResourceCultureManagerBase(ILocalizationSettingsAdapter localizationSettingsAdapter) 
            : base(localizationSettingsAdapter)
        {
        }

        /// <summary>
        /// Assigns one culture to every listed project's generated Resources class, so strings
        /// looked up through them afterwards load in that culture.
        /// </summary>
        protected override void SetResourcesCulture(CultureInfo culture)
        {
            Properties.Resources.Culture = culture;
            BusinessLogic.Properties.Resources.Culture = culture;
            Common.Properties.Resources.Culture = culture;
            Common.Contracts.Properties.Resources.Culture = culture;
            Presentation.Properties.Resources.Culture = culture;
            Rest.Infrastructure.Properties.Resources.Culture = culture;
        }
    }
}
