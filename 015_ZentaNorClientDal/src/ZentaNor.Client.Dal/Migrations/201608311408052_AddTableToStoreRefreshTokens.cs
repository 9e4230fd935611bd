namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed class AddTableToStoreRefreshTokens : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddTableToStoreRefreshTokens));

        string IMigrationMetadata.Id
        {
            get { return "201608311408052_AddTableToStoreRefreshTokens"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        public override void Up()
        {
            CreateTable(
                "dbo.AuthenticationData",
                c => new
                    {
                        ClientKey = c.String(nullable: false, maxLength: 4000),
                        AccountName = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.ClientKey);
        }
        
        public override void Down()
        {
            DropTable("dbo.AuthenticationData");
        }
    }
}
