using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface ILoginSettings : IBaseSettings
{
    /// <summary>
    /// Information for the login is saved in the settings. Can be accessed by multiple processes on different threads
    /// </summary>
    string LoginRepoID { get; set; }

    bool StoreRefreshToken { get; set; }

    bool LowMemoryUsageMode { get; set; }

    AuthorizationMethod AuthorizationMethod { get; set; }

    bool OpenBrowserAutomatically { get; set; }
}
