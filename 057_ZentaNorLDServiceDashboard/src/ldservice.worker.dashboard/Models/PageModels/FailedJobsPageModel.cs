/*
 * Failed jobs page data: only the cabinets and repositories loaded from storage.
 */
using ZentaNor.LDService.Dashboard.Services;

namespace ZentaNor.LDService.Dashboard.Models
{
  public class FailedJobsPageModel : BasePageModel
  {
    public FailedJobsPageModel(IStorageService storageService)
      : base(storageService)
    {
    }
  }
}
