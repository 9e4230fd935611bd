/*
 * Keeps one JSON value of custom profile column settings per user, keyed by user id, written with
 * OptionsToJson and read back with JsonToOptions.
 */
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Dal.Abstract;
using ZentaNor.Client.Dal.Models;
using System.Collections.Generic;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Dal
{
    public class CustomProfileColumnRepository : GenericRepository<CustomProfileColumnEntity>
    {
        public CustomProfileColumnRepository(IDbContext storage)
            : base(storage)
        {

        }

        internal void SaveCustomProfileColumns(string userId, IEnumerable<CustomProfileColumnInfo> columnsOptions)
        {
            var optionsEntry = GetByID(userId);
            if (optionsEntry == null)
            {
                // Creates the user's entry when it is missing, so the assignment below always has
                // a target.
                optionsEntry = new CustomProfileColumnEntity { UserId = userId };
                this.Insert(optionsEntry);
            }
            // Replaces the whole stored list with the newly serialized one; nothing is merged.
            optionsEntry.Value = columnsOptions.OptionsToJson();
        }

        internal List<CustomProfileColumnInfo> GetCustomProfileColumns(string userId)
        {
            // A missing entry and a null deserialization result both fall through to the empty
            // list, so callers never receive null.
            return GetByID(userId).NullCheck(options => options.Value).JsonToOptions<List<CustomProfileColumnInfo>>()
                ?? new List<CustomProfileColumnInfo>();
        }
    }
}
