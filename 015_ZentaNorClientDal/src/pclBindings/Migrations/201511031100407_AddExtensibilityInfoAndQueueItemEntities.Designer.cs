namespace ZentaNor.Client.Dal.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed partial class AddExtensibilityInfoAndQueueItemEntities : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddExtensibilityInfoAndQueueItemEntities));
        
        string IMigrationMetadata.Id
        {
            get { return "201511031100407_AddExtensibilityInfoAndQueueItemEntities"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target");}
        }
    }
}
