namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Linq;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed class AddUpdatedUtcTicksToRecentLocationEntity : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddUpdatedUtcTicksToRecentLocationEntity));
        
        string IMigrationMetadata.Id
        {
            get { return "201506040908119_AddUpdatedUtcTicksToRecentLocationEntity"; }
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
            AddColumn("dbo.RecentLocations", "UpdatedUtcTicks", c => c.Long(nullable: false));
            var rows = EchoingStorage.ExecuteReader("SELECT [Id], [Updated] FROM [RecentLocations]").Select(reader => new
            {
                Id = reader.GetInt32(0),
                Updated = reader.GetDateTime(1),
            });
            foreach (var row in rows)
            {
                Sql(string.Format(
                    "UPDATE [RecentLocations] SET [UpdatedUtcTicks]={0} WHERE [Id]={1}",
                    row.Updated.Ticks,
                    row.Id));
            }
            DropColumn("dbo.RecentLocations", "Updated");
        }
        
        public override void Down()
        {
            AddColumn("dbo.RecentLocations", "Updated", c => c.DateTime(nullable: false));
            DropColumn("dbo.RecentLocations", "UpdatedUtcTicks");
        }
    }
}
