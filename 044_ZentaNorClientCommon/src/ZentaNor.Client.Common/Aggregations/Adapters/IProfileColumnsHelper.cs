/*
 * Handles custom profile columns: all available columns and the selected ones come back as
 * OperationResult-wrapped lists, UpdateProfileColumns replaces the selection, and the default
 * columns and the maximum count come back as plain values with no status; refreshColumnsData
 * defaults to false.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Models;
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IProfileColumnsHelper
    {
        OperationResult<List<CustomProfileColumnInfo>> GetAllAvailableCustomProfileData();

        void UpdateProfileColumns(IEnumerable<CustomProfileColumnInfo> columns);

        OperationResult<List<CustomProfileColumnInfo>> GetSelectedProfileColumns(bool refreshColumnsData = false);

        List<CustomProfileColumnInfo> GetDefaultColumns();

        int GetMaxCustomColumnsCount();
    }
}
