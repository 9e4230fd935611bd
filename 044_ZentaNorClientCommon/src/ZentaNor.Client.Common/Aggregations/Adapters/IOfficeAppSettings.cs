/*
 * Answers a bool setting for each OfficeVersions and OfficeApplications pair.
 */
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IOfficeAppSettings
    {
        bool IsKeepUnsavedChangesEnabled(OfficeVersions version, OfficeApplications application);
    }
}
