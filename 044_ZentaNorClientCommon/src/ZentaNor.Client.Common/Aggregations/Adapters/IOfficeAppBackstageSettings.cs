/*
 * Extends IOfficeAppSettings with a backstage check for each OfficeVersions value.
 */
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IOfficeAppBackstageSettings : IOfficeAppSettings
    {
        bool DoNotShowBackstage(OfficeVersions officeVersion);
    }
}
