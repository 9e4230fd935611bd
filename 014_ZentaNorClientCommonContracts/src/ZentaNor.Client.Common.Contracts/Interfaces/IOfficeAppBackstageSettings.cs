/*
 * Extends the Office app settings contract with a backstage display flag for each Office version.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IOfficeAppBackstageSettings : IOfficeAppSettings
    {
        bool DoNotShowBackstage(OfficeVersions officeVersion);
    }
}
