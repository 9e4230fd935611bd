/*
 * Reads a keep-unsaved-changes flag and writes a disable-boot-to-Office-start flag, each keyed by
 * Office version and application.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IOfficeAppSettings
    {
        bool IsKeepUnsavedChangesEnabled(OfficeVersions version, OfficeApplications application);

        void SetDisableBootToOfficeStart(OfficeVersions version, OfficeApplications application, bool value);
    }
}
