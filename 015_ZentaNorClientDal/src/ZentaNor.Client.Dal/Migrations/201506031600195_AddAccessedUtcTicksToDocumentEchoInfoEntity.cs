namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Linq;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed class AddAccessedUtcTicksToDocumentEchoInfoEntity : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddAccessedUtcTicksToDocumentEchoInfoEntity));
        
        string IMigrationMetadata.Id
        {
            get { return "201506031600195_AddAccessedUtcTicksToDocumentEchoInfoEntity"; }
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
            AddColumn("dbo.DocumentEchoInfoes", "AccessedUtcTicks", c => c.Long(nullable: false));
            var rows = EchoingStorage.ExecuteReader("SELECT [LocalFileName], [Accessed] FROM [DocumentEchoInfoes]").Select(reader => new
            {
                LocalFileName = reader.GetString(0),
                Accessed = reader.GetDateTime(1),
            });
            foreach (var row in rows)
            {
                Sql(string.Format(
                    "UPDATE [DocumentEchoInfoes] SET [AccessedUtcTicks]={0} WHERE [LocalFileName]='{1}'",
                    row.Accessed.ToUniversalTime().Ticks,
                    MigrationHelper.SqlEscape(row.LocalFileName)));
            }
            DropColumn("dbo.DocumentEchoInfoes", "Accessed");
        }
        
        public override void Down()
        {
            AddColumn("dbo.DocumentEchoInfoes", "Accessed", c => c.DateTime(nullable: false));
            DropColumn("dbo.DocumentEchoInfoes", "AccessedUtcTicks");
        }
    }
}
