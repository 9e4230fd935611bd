/*
 * Network page data: storage-loaded cabinets plus required proxy settings; the EnsureArg null
 * check runs only after the base constructor has already queried storage.
 */
using EnsureThat;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Dashboard.Services;

namespace ZentaNor.LDService.Dashboard.Models
{
  public class NetworkPageModel : BasePageModel
  {
    public NetworkPageModel(IStorageService storageService, [NotNull] ProxyModel proxySettings)
      : base(storageService)
    {
      EnsureArg.IsNotNull(proxySettings);
      ProxySettings = proxySettings;
    }

    public ProxyModel ProxySettings { get; }
  }
}
