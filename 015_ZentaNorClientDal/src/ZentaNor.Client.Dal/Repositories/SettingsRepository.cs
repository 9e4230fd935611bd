/*
 * Gives the generic DataBaseRepository base the SettingInfoEntity type and the
 * DatabaseCollectionNames.SettingInfoes collection name.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class SettingsRepository : DataBaseRepository<SettingInfoEntity>
    {
        protected override string CollectionName => DatabaseCollectionNames.SettingInfoes;
    }
}
