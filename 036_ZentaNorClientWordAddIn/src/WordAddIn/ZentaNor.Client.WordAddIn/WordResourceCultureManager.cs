/*
 * Applies the chosen culture to this Word add-in's resources: after the base class has handled it,
 * the add-in's own Properties.Resources takes the same culture.
 */
using System.Globalization;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;

namespace ZentaNor.Client.WordAddIn
{
    public class WordResourceCultureManager : AddInResourceCultureManagerBase
    {
        public WordResourceCultureManager(ILocalizationSettingsAdapter localizationSettingsAdapter) : base(localizationSettingsAdapter)
        {
        }

        protected override void SetResourcesCulture(CultureInfo culture)
        {
            base.SetResourcesCulture(culture);
            Properties.Resources.Culture = culture;
        }
    }
}
