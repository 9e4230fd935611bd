namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.5.1")]
    public sealed class AddTablesToStoreMultipartUploadsData : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddTablesToStoreMultipartUploadsData));

        public override void Up()
        {
            CreateTable(
                "dbo.PartEntities",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        UploadId = c.Guid(nullable: false),
                        PartNumber = c.Int(nullable: false),
                        PartOffset = c.Long(nullable: false),
                        PartSize = c.Long(nullable: false),
                        ETag = c.String(maxLength: 4000),
                        PartChecksum = c.String(maxLength: 4000),
                        Status = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.UploadEntities",
                c => new
                    {
                        Id = c.Guid(nullable: false),
                        DradaZoId = c.String(maxLength: 4000),
                        FilePath = c.String(maxLength: 4000),
                        EncryptedFilePath = c.String(maxLength: 4000),
                        CabinetId = c.String(maxLength: 4000),
                        DocId = c.String(maxLength: 4000),
                        UploadId = c.String(maxLength: 4000),
                        MultipartUploadInstructionsMetadata = c.String(maxLength: 4000),
                        PartSize = c.Int(),
                        IsEncrypted = c.Boolean(nullable: false),
                        PartNumber = c.Int(nullable: false),
                        Status = c.Int(nullable: false),
                        Message = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.UploadEntities");
            DropTable("dbo.PartEntities");
        }

        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
        {
            get { return "202603121337316_AddTablesToStoreMultipartUploadsData"; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
