namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Linq;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed class AddDateValueUtcTicksToRecentProfileAttributeEntity : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddDateValueUtcTicksToRecentProfileAttributeEntity));
        
        string IMigrationMetadata.Id
        {
            get { return "201506041013130_AddDateValueUtcTicksToRecentProfileAttributeEntity"; }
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
            AddColumn("dbo.RecentProfileAttributes", "DateValueUtcTicks", c => c.Long());
            var rows = EchoingStorage.ExecuteReader(
                "SELECT [Id], [DateValue] FROM [RecentProfileAttributes] WHERE [DateValue] IS NOT NULL")
                .Select(reader => new
            {
                Id = reader.GetInt32(0),
                DateValue = reader.GetDateTime(1),
            });
            foreach (var row in rows)
            {
                Sql(string.Format(
                    "UPDATE [RecentProfileAttributes] SET [DateValueUtcTicks]={0} WHERE [Id]={1}",
                    row.DateValue.ToUniversalTime().Ticks,
                    row.Id));
            }
            DropColumn("dbo.RecentProfileAttributes", "DateValue");
        }
        
        public override void Down()
        {
            AddColumn("dbo.RecentProfileAttributes", "DateValue", c => c.DateTime());
            DropColumn("dbo.RecentProfileAttributes", "DateValueUtcTicks");
        }
    }
}
