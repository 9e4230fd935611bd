namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed class AddDocumentAttachmentEchoInfoEntity : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddDocumentAttachmentEchoInfoEntity));
        
        string IMigrationMetadata.Id
        {
            get { return "201612201408319_AddDocumentAttachmentEchoInfoEntity"; }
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
                "dbo.DocumentAttachmentEchoInfoes",
                c => new
                    {
                        LocalFileName = c.String(nullable: false, maxLength: 4000),
                        MainDocumentUserId = c.String(nullable: false, maxLength: 4000),
                        Id = c.String(nullable: false, maxLength: 4000),
                        Cabinet = c.String(nullable: false, maxLength: 4000),
                        FileName = c.String(nullable: false, maxLength: 4000),
                        CreatedBy = c.String(maxLength: 4000),
                        BackupWriteTicks = c.Long(nullable: false),
                        AddedBy = c.Int(nullable: false),
                        BackupFileName = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.LocalFileName);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.DocumentAttachmentEchoInfoes");
        }
    }
}
