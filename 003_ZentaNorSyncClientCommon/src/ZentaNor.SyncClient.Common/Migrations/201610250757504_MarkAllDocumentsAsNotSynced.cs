namespace ZentaNor.SyncClient.Common.Migrations {

    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class MarkAllDocumentsAsNotSynced : DbMigration, IMigrationMetadata {
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(MarkAllDocumentsAsNotSynced));
        
        public override void Up() {
            Sql("UPDATE SyncItems SET [IsSynchronized] = 'false' WHERE [IsContainer] = 'false'");
            Sql(String.Format(System.Globalization.CultureInfo.InvariantCulture, "UPDATE SyncInfoes SET [NextPullSynchronization] = '{0:yyyy-MM-dd HH:mm:ss}'", DateTime.UtcNow));
        }
        
        public override void Down() {
            Sql("UPDATE SyncItems SET [IsSynchronized] = 'true' WHERE [IsContainer] = 'false' AND [EnvelopeId] IS NOT NULL");
        }

        string IMigrationMetadata.Id { get { return "201610250757504_MarkAllDocumentsAsNotSynced"; } }
        string IMigrationMetadata.Source { get { return null; } }
        string IMigrationMetadata.Target { get { return Resources.GetString("Target"); } }
    }
}
