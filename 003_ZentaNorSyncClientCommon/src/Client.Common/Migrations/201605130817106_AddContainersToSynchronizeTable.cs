namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class AddContainersToSynchronizeTable : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddContainersToSynchronizeTable));
        
        public override void Up()
        {
            CreateTable(
                "dbo.ContainersToSynchronize",
                c => new
                    {
                        EnvelopeId = c.String(nullable: false, maxLength: 4000),
                        UserId = c.String(nullable: false, maxLength: 4000),
                    })
                .PrimaryKey(t => new { t.EnvelopeId, t.UserId });
            
            Sql("INSERT INTO ContainersToSynchronize(UserId, EnvelopeId) SELECT [UserId], [EnvelopeId] FROM SyncItems WHERE [EnvelopeId] IS NOT NULL AND [IsContainer] = 'true' AND [IsSynchronized] = 'false' AND [IsLinked] = 'true'");
            Sql("UPDATE SyncItems SET [IsSynchronized] = 'true' WHERE [IsContainer] = 'true' AND [EnvelopeId] IS NOT NULL ");
        }
        
        public override void Down()
        {
            DropTable("dbo.ContainersToSynchronize");
        }

        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
        {
            get { return "201605130817106_AddContainersToSynchronizeTable"; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
