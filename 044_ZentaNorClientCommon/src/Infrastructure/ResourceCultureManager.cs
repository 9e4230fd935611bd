/*
 * Applies the configured language as the process default UI culture, then lets a derived class
 * point its resources at the same culture.
 */
using System.Globalization;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.Client.Common.Extensions;

namespace ZentaNor.Client.Common.Infrastructure
{
   public abstract class ResourceCultureManager : IResourceCultureManager
   {
      private readonly ILocalizationSettingsAdapter localizationSettingsAdapter;

      public ResourceCultureManager(ILocalizationSettingsAdapter localizationSettingsAdapter)
      {
         this.localizationSettingsAdapter = localizationSettingsAdapter;
      }

      public void SetCultureFromSettings()
      {
         // GetCultureInfo throws CultureNotFoundException when the converted name is not a known
         // culture, so neither step below then runs.
         var cultureInfo = CultureInfo.GetCultureInfo(localizationSettingsAdapter.LanguageCode.ToCultureName());
         // The default is set before the hook, so the derived class sees it already applied.
         CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
         SetResourcesCulture(cultureInfo);
      }

      protected abstract void SetResourcesCulture(CultureInfo culture);
   }
}
