/*
 * Extends the shared add-in culture manager so that a culture change also reaches this project's
 * own resource strings, after the base class has applied it to its own resources.
 */
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using Properties = ZentaNor.Client.VisioAddIn.Properties;
using System.Globalization;

namespace ZentaNor.Client.VisioAddIn
{
    public class VisioResourceCultureManager : AddInResourceCultureManagerBase
    {
        public VisioResourceCultureManager(ILocalizationSettingsAdapter localizationSettingsAdapter) : base(localizationSettingsAdapter)
        {
        }

        protected override void SetResourcesCulture(CultureInfo culture)
        {
            base.SetResourcesCulture(culture);
            // Without this assignment, strings read through this project's Resources class would
            // not follow the culture passed in here.
            Properties.Resources.Culture = culture;
        }
    }
}
