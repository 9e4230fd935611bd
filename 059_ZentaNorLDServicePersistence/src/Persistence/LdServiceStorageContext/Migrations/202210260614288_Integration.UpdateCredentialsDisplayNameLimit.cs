namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class IntegrationUpdateCredentialsDisplayNameLimit : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            Sql(@"sp_refreshview N'[Integration].[CredentialsView]'");
        }
        
        public override void Down()
        {
        }
        
        string IMigrationMetadata.Id
        {
            get { return "202210260614288_Integration.UpdateCredentialsDisplayNameLimit"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new ResourceManager(typeof(IntegrationUpdateCredentialsDisplayNameLimit));
    }
}
