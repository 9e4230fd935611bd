/*
 * Keeps this add-in's own resource strings in the culture the base manager selects. After the base
 * class applies the culture, the same culture is assigned to Properties.Resources.
 */
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using System.Globalization;

namespace ZentaNor.Client.PowerPointAddIn
{
    public class PowerPointResourceCultureManager : AddInResourceCultureManagerBase
    {
        public PowerPointResourceCultureManager(ILocalizationSettingsAdapter localizationSettingsAdapter) : base(localizationSettingsAdapter)
        {
        }

        protected override void SetResourcesCulture(CultureInfo culture)
        {
            base.SetResourcesCulture(culture);
            Properties.Resources.Culture = culture;
        }
    }
}
