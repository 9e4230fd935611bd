/*
 * Makes the Excel add-in's own string resources switch culture along with the shared add-in
 * resources.
 */
namespace ZentaNor.Client.ExcelAddIn
{
    using System.Globalization;
    using ZentaNor.Client.AddIn;
    using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
    using ZentaNor.Client.COM;
    using Properties;

    public class ExcelResourceCultureManager : AddInResourceCultureManagerBase
    {
        public ExcelResourceCultureManager(ILocalizationSettingsAdapter localizationSettingsAdapter) : base(localizationSettingsAdapter)
        {
        }

        protected override void SetResourcesCulture(CultureInfo culture)
        {
            // Base handling runs first; then the add-in's Resources class takes the same culture,
            // so messages such as the invalid-file-name text follow it.
            base.SetResourcesCulture(culture);
            Resources.Culture = culture;
        }
    }
}
