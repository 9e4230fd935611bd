/*
 * The contract for reading and saving proxy settings. Reads never return null, and saving takes
 * non-null settings and returns a bool.
 */
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Common.Annotations;

namespace ZentaNor.LDService.Dashboard.Services
{
    public interface IProxyService
    {
        [NotNull]
        ProxyModel GetProxySettings();

        bool SetProxySettings([NotNull]ProxyModel proxySettings);
    }
}
