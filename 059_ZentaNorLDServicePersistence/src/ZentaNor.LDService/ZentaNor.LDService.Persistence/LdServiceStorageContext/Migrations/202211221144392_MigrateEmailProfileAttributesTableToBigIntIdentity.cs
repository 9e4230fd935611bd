namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Builders;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class MigrateEmailProfileAttributesTableToBigIntIdentity : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(MigrateEmailProfileAttributesTableToBigIntIdentity));
        
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Copying data from EmailProfileAttributes_origin table to EmailProfileAttributes.");
            Sql(@"
SELECT ISNULL(CAST([Id] as bigint), -1) as Id
       ,[Subject]
       ,[From]
       ,[To]
       ,[Cc]
       ,[EmailId]
       ,[UpdatedUtc]
  INTO [dbo].[EmailProfileAttributes]
  FROM [dbo].[EmailProfileAttributes_origin]
");
        }
        
        public override void Down()
        {
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }

        string IMigrationMetadata.Id
        {
            get { return "202211221144392_MigrateEmailProfileAttributesTableToBigIntIdentity"; }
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
