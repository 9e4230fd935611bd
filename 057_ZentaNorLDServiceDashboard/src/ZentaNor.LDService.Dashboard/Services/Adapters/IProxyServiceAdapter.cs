/*
 * Extends the proxy service contract with one setter that takes a non-null ProxyModel and a
 * non-blank userName and reports its outcome as a bool.
 */
namespace ZentaNor.LDService.Dashboard.Services.Adapters
{
    #region Usings

    using ZentaNor.LDService.Common.Annotations;
    using ZentaNor.LDService.Common.Models;

    #endregion

    public interface IProxyServiceAdapter : IProxyService
    {
        bool SetProxySettings([NotNull] ProxyModel proxySettings, [NotNullOrWhiteSpace] string userName);
    }
}
