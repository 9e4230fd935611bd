/*
 * Replaces the integer ItemType column of NdContainers with a ContainerType column and carries
 * each row's value across by mapping between StorageItemType and NdSyncContainerType. Up adds the
 * new column, reads every row's key and old value through NdSyncStorage.ExecuteReader, issues one
 * UPDATE per row through Sql, then drops the old column. Down does the same steps in the opposite
 * direction. The two mapping methods mirror each other, and any value they do not name maps to
 * Folder.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Common;
    using System.Data.Entity.Migrations;
    using System.Linq;
    using ZentaNor.Client.Common.Contracts.Models;
    using ZentaNor.SyncClient.Common.DAL;
    using Models = ZentaNor.SyncClient.Common.DAL.Models;
    
    public sealed partial class ReplaceNdContainerStorageItemTypeWithNdSyncContainerType : DbMigration
    {
        /// <summary>
        /// Reads the composite key (UserId, EnvelopeId) and the old value of every container row
        /// that Up must carry across.
        /// </summary>
        private const string ND_CONTAINER_STORAGE_ITEM_TYPE_SELECT_QUERY =
            "SELECT UserId, EnvelopeId, ItemType FROM NdContainers";

        /// <summary>
        /// {0} is the mapped integer, and {1} and {2} are the row key. All three are pasted as
        /// quoted literals, so the key values must already be escaped.
        /// </summary>
        private const string SET_ND_CONTAINER_CONTAINER_TYPE_QUERY_FORMAT =
            "UPDATE NdContainers " +
            "SET [ContainerType] = '{0}' " +
            "WHERE [UserId] = '{1}' AND [EnvelopeId] = '{2}'";

        /// <summary>
        /// Used by Down to read each row's ContainerType before ItemType is rebuilt from it.
        /// </summary>
        private const string ND_CONTAINER_CONTAINER_TYPE_SELECT_QUERY =
            "SELECT UserId, EnvelopeId, ContainerType FROM NdContainers";

        /// <summary>
        /// Same placeholder order as the ContainerType update: new value, then UserId, then
        /// EnvelopeId.
        /// </summary>
        private const string SET_ND_CONTAINER_STORAGE_ITEM_TYPE_QUERY_FORMAT =
            "UPDATE NdContainers " +
            "SET [ItemType] = '{0}' " +
            "WHERE [UserId] = '{1}' AND [EnvelopeId] = '{2}'";

        public override void Up()
        {
            // The UPDATEs below write into this column, so it is added before them.
            AddColumn(
                "dbo.NdContainers",
                "ContainerType",
                c =>
                    c.Int(false));

            // ToList reads every row before any update is built. The integer is cast to the enum
            // unchecked, so an unknown value passes through and later maps to Folder.
            var oldContainerItemTypes = NdSyncStorage.ExecuteReader(ND_CONTAINER_STORAGE_ITEM_TYPE_SELECT_QUERY)
                .Select(reader => new
                {
                    UserId = reader.GetString(reader.GetOrdinal("UserId")),
                    EnvelopeId = reader.GetString(reader.GetOrdinal("EnvelopeId")),
                    ItemType = (StorageItemType)reader.GetInt32(reader.GetOrdinal("ItemType"))
                })
                .ToList();

            // One UPDATE per row. For example, a row holding StorageItemType.CabinetFolders gets
            // the integer of NdSyncContainerType.CabinetFolder.
            foreach (var oldContainer in oldContainerItemTypes)
            {
                Sql(string.Format(
                    SET_ND_CONTAINER_CONTAINER_TYPE_QUERY_FORMAT,
                    (int)ToNdSyncContainerType(oldContainer.ItemType),
                    EscapeSqlLiteral(oldContainer.UserId),
                    EscapeSqlLiteral(oldContainer.EnvelopeId)));
            }

            // Dropped only after the updates, because they are built from this column's values.
            DropColumn("dbo.NdContainers", "ItemType");
        }

        public override void Down()
        {
            AddColumn(
                "dbo.NdContainers",
                "ItemType",
                c =>
                    c.Int(false));

            // Mirror of Up: it reads ContainerType while that column still exists.
            var oldContainerTypes = NdSyncStorage.ExecuteReader(ND_CONTAINER_CONTAINER_TYPE_SELECT_QUERY)
                .Select(reader => new
                {
                    UserId = reader.GetString(reader.GetOrdinal("UserId")),
                    EnvelopeId = reader.GetString(reader.GetOrdinal("EnvelopeId")),
                    ContainerType = (Models.NdSyncContainerType)reader.GetInt32(
                        reader.GetOrdinal("ContainerType"))
                })
                .ToList();

            foreach (var oldContainer in oldContainerTypes)
            {
                Sql(string.Format(
                    SET_ND_CONTAINER_STORAGE_ITEM_TYPE_QUERY_FORMAT,
                    (int)ToStorageItemType(oldContainer.ContainerType),
                    EscapeSqlLiteral(oldContainer.UserId),
                    EscapeSqlLiteral(oldContainer.EnvelopeId)));
            }

            // Removed last, after its values have been copied back into ItemType.
            DropColumn("dbo.NdContainers", "ContainerType");
        }

        /// <summary>
        /// Doubles each single quote so a key stays inside its quoted literal, e.g. O'Hara becomes
        /// O''Hara. Null stays null, and string.Format renders null as an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Five names map one-to-one; CabinetFolders becomes CabinetFolder. Folder and any unnamed
        /// value fall to the default case.
        /// </summary>
        private Models.NdSyncContainerType ToNdSyncContainerType(StorageItemType itemType)
        {
            switch (itemType)
            {
                case StorageItemType.Repository:
                    return Models.NdSyncContainerType.Repository;
                case StorageItemType.Cabinet:
                    return Models.NdSyncContainerType.Cabinet;
                case StorageItemType.Workspace:
                    return Models.NdSyncContainerType.Workspace;
                case StorageItemType.Filter:
                    return Models.NdSyncContainerType.Filter;
                case StorageItemType.CabinetFolders:
                    return Models.NdSyncContainerType.CabinetFolder;
                default:
                    return Models.NdSyncContainerType.Folder;
            }
        }

        /// <summary>
        /// Inverse of ToNdSyncContainerType. Any value not named here becomes
        /// StorageItemType.Folder.
        /// </summary>
        private StorageItemType ToStorageItemType(Models.NdSyncContainerType containerType)
        {
            switch (containerType)
            {
                case Models.NdSyncContainerType.Repository:
                    return StorageItemType.Repository;
                case Models.NdSyncContainerType.Cabinet:
                    return StorageItemType.Cabinet;
                case Models.NdSyncContainerType.Workspace:
                    return StorageItemType.Workspace;
                case Models.NdSyncContainerType.Filter:
                    return StorageItemType.Filter;
                case Models.NdSyncContainerType.CabinetFolder:
                    return StorageItemType.CabinetFolders;
                default:
                    return StorageItemType.Folder;
            }
        }
    }
}
