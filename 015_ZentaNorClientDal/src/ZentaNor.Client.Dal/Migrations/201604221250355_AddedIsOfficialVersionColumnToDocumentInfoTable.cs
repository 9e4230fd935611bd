namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed class AddedIsOfficialVersionColumnToDocumentInfoTable : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddedIsOfficialVersionColumnToDocumentInfoTable));

        string IMigrationMetadata.Id
        {
            get { return "201604221250355_AddedIsOfficialVersionColumnToDocumentInfoTable"; }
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
            AddColumn("dbo.DocumentEchoInfoes", "IsOfficialVersion", c => c.Boolean());
        }
        
        public override void Down()
        {
            DropColumn("dbo.DocumentEchoInfoes", "IsOfficialVersion");
        }
    }
}
