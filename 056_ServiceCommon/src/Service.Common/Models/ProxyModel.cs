/*
 * Proxy settings for the service. Default selects the automatic option with no host and port 0, as
 * one shared mutable instance.
 */
using ZentaNor.LDService.Common.Enums;

namespace ZentaNor.LDService.Common.Models
{
    public class ProxyModel
    {
        public static ProxyModel Default { get; } = new ProxyModel { ProxyOption = ServiceProxyOptions.Automatic };

        public ServiceProxyOptions ProxyOption { get; set; }

        public string ProxyHost { get; set; }

        public int ProxyPort { get; set; }
    }
}
