/*
 * Manages custom profile columns: all available columns, the selected columns for a view and a
 * version column type, default columns, updates, and a maximum column count.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IProfileColumnsHelper
    {
        OperationResult<List<CustomProfileColumnInfo>> GetAllAvailableCustomProfileData();

        void UpdateProfileColumns(IEnumerable<CustomProfileColumnInfo> columns);

        /// <summary>
        /// Every parameter has a default, so a bare call uses the Default view, the OfficialVersion
        /// column type, no data refresh and no path column.
        /// </summary>
        OperationResult<List<CustomProfileColumnInfo>> GetSelectedProfileColumns(
            CustomColumnsViewType customColumnsViewType = CustomColumnsViewType.Default, VersionCustomColumnType versionCustomColumnType = VersionCustomColumnType.OfficialVersion, bool refreshColumnsData = false, bool includePathColumn = false);

        List<CustomProfileColumnInfo> GetDefaultColumns(
            CustomColumnsViewType customColumnsViewType, VersionCustomColumnType versionCustomColumnType = VersionCustomColumnType.OfficialVersion, bool includePathColumn = false);

        int GetMaxCustomColumnsCount();
    }
}
