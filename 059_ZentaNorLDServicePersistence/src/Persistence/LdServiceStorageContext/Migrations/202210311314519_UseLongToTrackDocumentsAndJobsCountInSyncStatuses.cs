namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class UseLongToTrackDocumentsAndJobsCountInSyncStatuses : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AlterColumn("dbo.CabinetRawSyncStatus", "DocumentsCount", c => c.Long(nullable: false));
            AlterColumn("dbo.CabinetRawSyncStatus", "SynchronizeDocumentJobsCount", c => c.Long(nullable: false));
            AlterColumn("dbo.CabinetSyncStatus", "SynchronizeDocumentJobsCount", c => c.Long(nullable: false));
            AlterColumn("dbo.CabinetSyncStatus", "DeleteDocumentJobsCount", c => c.Long(nullable: false));
            AlterColumn("dbo.CabinetSyncStatus", "PurgedDocumentJobsCount", c => c.Long(nullable: false));
        }
        
        public override void Down()
        {
        }
        
        string IMigrationMetadata.Id
        {
            get { return "202210311314519_UseLongToTrackDocumentsAndJobsCountInSyncStatuses"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new ResourceManager(typeof(UseLongToTrackDocumentsAndJobsCountInSyncStatuses));
    }
}
