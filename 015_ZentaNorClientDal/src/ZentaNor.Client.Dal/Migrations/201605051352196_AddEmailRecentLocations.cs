namespace ZentaNor.Client.Dal.Migrations
{
    using ZentaNor.Client.Common;
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Common;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Linq;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed class AddEmailRecentLocations : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddEmailRecentLocations));

        string IMigrationMetadata.Id
        {
            get { return "201605051352196_AddEmailRecentLocations"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        public override void Up()
        {
            CreateTable(
                "dbo.CommonRecentLocations",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        RecentLocationId = c.String(maxLength: 4000),
                        UpdatedUtcTicks = c.Long(nullable: false),
                        UserId = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.RecentLocationId);
            
            CreateTable(
                "dbo.SuggestiveRecentLocations",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        RecentLocationId = c.String(maxLength: 4000),
                        Locator = c.String(maxLength: 4000),
                        UpdatedUtcTicks = c.Long(nullable: false),
                        UserId = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.RecentLocationId);

            var recentLocations = EchoingStorage.ExecuteReader("SELECT id, userId, locationId, locationName, locationType, updatedUtcTicks, locationPath FROM RecentLocations").Select(reader => new
                {
                    Id = reader.GetInt32(0),
                    UserId = GetStringFromDbReader(reader, 1),
                    LocationId = GetStringFromDbReader(reader, 2),
                    LocationName = GetStringFromDbReader(reader, 3),
                    LocationType = reader.GetInt32(4),
                    UpdatedUTCTicks = reader.GetInt64(5),
                    LocationPath = GetStringFromDbReader(reader, 6)
                }).ToList();
            var migrationId = GetType();
            foreach (var recenRecentLocationModel in recentLocations)
            {
                var locationAlreadyExists = CheckWhetherLocationAlreadyExists(recenRecentLocationModel.LocationId, recenRecentLocationModel.Id, migrationId);
                InsertDataToCommonRecentLocation(recenRecentLocationModel.UserId, recenRecentLocationModel.UpdatedUTCTicks, recenRecentLocationModel.LocationId, migrationId);

                if (locationAlreadyExists)
                {
                    RemoveDadaFromRecentLocationById(recenRecentLocationModel.Id, migrationId);
                }
            }
            
            AlterColumn("dbo.RecentLocations", "LocationId", c => c.String(nullable: false, maxLength: 4000));
            DropPrimaryKey("dbo.RecentLocations");
            AddPrimaryKey("dbo.RecentLocations", "LocationId");
            AddForeignKey("dbo.CommonRecentLocations", "RecentLocationId", "dbo.RecentLocations", "LocationId");
            AddForeignKey("dbo.SuggestiveRecentLocations", "RecentLocationId", "dbo.RecentLocations", "LocationId");
            DropColumn("dbo.RecentLocations", "Id");
            DropIndex("dbo.RecentLocations", new[] { "UserId" });
            DropColumn("dbo.RecentLocations", "UserId");
            DropColumn("dbo.RecentLocations", "UpdatedUtcTicks");
        }
        
        public override void Down()
        {
            AddColumn("dbo.RecentLocations", "UpdatedUtcTicks", c => c.Long(nullable: false));
            AddColumn("dbo.RecentLocations", "UserId", c => c.String(maxLength: 4000));
            AddColumn("dbo.RecentLocations", "Id", c => c.Int(nullable: false, identity: true));
            DropForeignKey("dbo.SuggestiveRecentLocations", "RecentLocationId", "dbo.RecentLocations");
            DropForeignKey("dbo.CommonRecentLocations", "RecentLocationId", "dbo.RecentLocations");
            DropIndex("dbo.SuggestiveRecentLocations", new[] { "RecentLocationId" });
            DropIndex("dbo.CommonRecentLocations", new[] { "RecentLocationId" });
            DropPrimaryKey("dbo.RecentLocations");
            AddPrimaryKey("dbo.RecentLocations", "Id");
            AlterColumn("dbo.RecentLocations", "LocationId", c => c.String(maxLength: 4000));
            DropTable("dbo.SuggestiveRecentLocations");
            DropTable("dbo.CommonRecentLocations");
        }

        private string GetStringFromDbReader(DbDataReader reader, int ordinal)
        {
            return !reader.IsDBNull(ordinal) ? reader.GetString(ordinal) : string.Empty;
        }

        private bool CheckWhetherLocationAlreadyExists(string locationId, int rowId, Type migrationId)
        {
            var query = string.Format("SELECT locationId FROM recentLocations WHERE locationId = '{0}' and id < {1}", MigrationHelper.SqlEscape(locationId), rowId);
            MigrationHelper.TraceInformation(migrationId, "Executing Query: {0}", query);
            return EchoingStorage.ExecuteReader(query).Select(r => new
                {
                    locationId = r.IsDBNull(0) ? string.Empty : GetStringFromDbReader(r, 0)
                }).ToList().Any();
        }

        private void InsertDataToCommonRecentLocation(string userId, long updatedUtcTicks, string recentLocationId, Type migrationId)
        {
            string insertQuery = string.Format("INSERT into CommonRecentLocations (userId, updatedUtcTicks, recentLocationId) values ('{0}',{1},'{2}')", MigrationHelper.SqlEscape(userId), updatedUtcTicks, MigrationHelper.SqlEscape(recentLocationId));
            MigrationHelper.TraceInformation(migrationId, "Executing Query: {0}", insertQuery);
            Sql(insertQuery);
        }

        private void RemoveDadaFromRecentLocationById(int rowId, Type migrationId)
        {
            string deleteQuery = string.Format("DELETE from RecentLocations WHERE id = {0}", rowId);
            MigrationHelper.TraceInformation(migrationId, "Executing Query: {0}", deleteQuery);
            Sql(deleteQuery);
        }
    }
}
