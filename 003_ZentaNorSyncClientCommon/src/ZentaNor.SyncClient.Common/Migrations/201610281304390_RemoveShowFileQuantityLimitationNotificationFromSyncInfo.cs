namespace ZentaNor.SyncClient.Common.Migrations {

    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class RemoveShowFileQuantityLimitationNotificationFromSyncInfo : DbMigration, IMigrationMetadata {
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(RemoveShowFileQuantityLimitationNotificationFromSyncInfo));
        
        public override void Up() {
            DropColumn("dbo.SyncInfoes", "ShowFileQuantityLimitationNotification");
        }
        
        public override void Down() {
            AddColumn("dbo.SyncInfoes", "ShowFileQuantityLimitationNotification", c => c.Boolean(nullable: false, defaultValue: true));
        }

        string IMigrationMetadata.Id { get { return "201610281304390_RemoveShowFileQuantityLimitationNotificationFromSyncInfo"; } }
        string IMigrationMetadata.Source { get { return null; } }
        string IMigrationMetadata.Target { get { return Resources.GetString("Target"); } }
    }
}
