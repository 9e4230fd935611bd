using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Migrations.Model;
using System.Resources;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class PrepareDocumentIdentityMigration_DropIndexesAndKeys : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PrepareDocumentIdentityMigration_DropIndexesAndKeys));

        string IMigrationMetadata.Id
        {
            get { return "202211091138290_PrepareDocumentIdentityMigration_DropIndexesAndKeys"; }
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
