namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Linq;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed class AddUpdatedUtcTicksToUserInfoEntity : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddUpdatedUtcTicksToUserInfoEntity));
        
        string IMigrationMetadata.Id
        {
            get { return "201506040953019_AddUpdatedUtcTicksToUserInfoEntity"; }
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
            AddColumn("dbo.EchoingUserInfoes", "UpdatedUtcTicks", c => c.Long(nullable: false));
            var rows = EchoingStorage.ExecuteReader("SELECT [Id], [Updated] FROM [EchoingUserInfoes]").Select(reader => new
            {
                Id = reader.GetString(0),
                Updated = reader.GetDateTime(1),
            });
            foreach (var row in rows)
            {
                Sql(string.Format(
                    "UPDATE [EchoingUserInfoes] SET [UpdatedUtcTicks]={0} WHERE [Id]='{1}'",
                    row.Updated.ToUniversalTime().Ticks,
                    MigrationHelper.SqlEscape(row.Id)));
            }
            DropColumn("dbo.EchoingUserInfoes", "Updated");
        }
        
        public override void Down()
        {
            AddColumn("dbo.EchoingUserInfoes", "Updated", c => c.DateTime(nullable: false));
            DropColumn("dbo.EchoingUserInfoes", "UpdatedUtcTicks");
        }
    }
}
