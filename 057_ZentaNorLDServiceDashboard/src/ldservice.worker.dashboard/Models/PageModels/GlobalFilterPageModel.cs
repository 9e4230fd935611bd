/*
 * Global filter page data: cabinets and repositories from storage plus the global FilterModel read
 * once from settings.
 */
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Dashboard.Services;

namespace ZentaNor.LDService.Dashboard.Models
{
  public class GlobalFilterPageModel : BasePageModel
  {
    public GlobalFilterPageModel(IStorageService storageService, ISettingsService settingsService)
      : base(storageService)
    {
      Filters = settingsService.GetGlobalFilter();
    }

    public FilterModel Filters { get; }
  }
}
