namespace ZentaNor.SyncClient.Common.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed partial class ExtendSyncItemTableWithModificationSourceAndLastUpdatedUtcTicksColumns : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ExtendSyncItemTableWithModificationSourceAndLastUpdatedUtcTicksColumns));
        
        string IMigrationMetadata.Id
        {
            get { return "201704280924395_ExtendSyncItemTableWithModificationSourceAndLastUpdatedUtcTicksColumns"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
