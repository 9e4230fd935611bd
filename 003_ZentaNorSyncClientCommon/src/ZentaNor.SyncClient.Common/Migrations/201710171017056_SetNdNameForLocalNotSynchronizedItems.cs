namespace ZentaNor.SyncClient.Common.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class SetNdNameForLocalNotSynchronizedItems : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            Sql(string.Format("UPDATE [SyncItems] SET [NdName] = [LocalName] WHERE [IsSynchronized] = '{0}' AND [NdName] IS NULL", false));
        }
        
        public override void Down()
        {
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201710171017056_SetNdNameForLocalNotSynchronizedItems"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(SetNdNameForLocalNotSynchronizedItems));
    }
}
