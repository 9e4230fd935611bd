namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class InitialCreate : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            CreateTable(
                "dbo.Instance",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Etag = c.String(nullable: false, maxLength: 11, fixedLength: true, unicode: false),
                        InstanceData = c.String(nullable: false, maxLength: 512),
                        ModifiedOnDate = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        Process_Etag = c.String(nullable: false, maxLength: 11, fixedLength: true, unicode: false),
                        ProcessingState_IsStuck = c.Boolean(nullable: false),
                        ProcessingState_IsExecuting = c.Boolean(nullable: false),
                        ProcessingState_IsCompensating = c.Boolean(nullable: false),
                        ProcessingState_IsFaulted = c.Boolean(nullable: false),
                        ProcessingState_IsJournaling = c.Boolean(nullable: false),
                        ProcessingState_IsRunnable = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.InstanceLink",
                c => new
                    {
                        ParentInstance_Etag = c.String(nullable: false, maxLength: 11, fixedLength: true, unicode: false),
                        ChildInstance_Etag = c.String(nullable: false, maxLength: 11, fixedLength: true, unicode: false),
                        ActivityName = c.String(nullable: false, maxLength: 512),
                        IsCompleted = c.Boolean(),
                        IsFaulted = c.Boolean(),
                        IsCanceled = c.Boolean(),
                        CreatedOnDate = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                    })
                .PrimaryKey(t => new { t.ParentInstance_Etag, t.ChildInstance_Etag });
            
            CreateTable(
                "dbo.Bookmark",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Instance_Etag = c.String(nullable: false, maxLength: 11, fixedLength: true, unicode: false),
                        ExecutionService = c.String(nullable: false, maxLength: 63, unicode: false),
                        Name = c.String(nullable: false, maxLength: 100),
                        CreatedOnDate = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.ExecutionService",
                c => new
                    {
                        Name = c.String(nullable: false, maxLength: 63, unicode: false),
                        Endpoint = c.String(maxLength: 512),
                        MachineName = c.String(nullable: false, maxLength: 100),
                        StartedOnDate = c.DateTime(precision: 7, storeType: "datetime2"),
                        StoppedOnDate = c.DateTime(precision: 7, storeType: "datetime2"),
                        HeartbeatOnDate = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                    })
                .PrimaryKey(t => t.Name);
            
            CreateTable(
                "dbo.InstanceFault",
                c => new
                    {
                        Instance_Etag = c.String(nullable: false, maxLength: 11, fixedLength: true, unicode: false),
                        ErrorCode = c.String(nullable: false, maxLength: 64),
                        Message = c.String(maxLength: 512),
                        StackTrace = c.String(maxLength: 2048),
                        Source = c.String(maxLength: 512),
                        CreatedOnDate = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                    })
                .PrimaryKey(t => t.Instance_Etag);
            
            CreateTable(
                "dbo.InstanceJournal",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Instance_Etag = c.String(nullable: false, maxLength: 11, fixedLength: true, unicode: false),
                        Version = c.Int(nullable: false),
                        ActivityId = c.String(maxLength: 40),
                        ActivityState = c.Int(nullable: false),
                        IsStuck = c.Boolean(nullable: false),
                        IsExecuting = c.Boolean(nullable: false),
                        RetryCount = c.Int(nullable: false),
                        IsCompensating = c.Boolean(nullable: false),
                        IsFaulted = c.Boolean(nullable: false),
                        PendingBookmarkCount = c.Int(nullable: false),
                        PendingTimerCount = c.Int(nullable: false),
                        ChildCount = c.Int(nullable: false),
                        IsJournaling = c.Boolean(nullable: false),
                        IsRunnable = c.Boolean(nullable: false),
                        CreatedOnDate = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.SqlWorkflowInstanceStoreLock",
                c => new
                    {
                        LockId = c.Int(nullable: false, identity: true),
                        Owner = c.String(nullable: false, maxLength: 11, fixedLength: true),
                        LockExpire = c.DateTime(nullable: false, precision: 7),
                    })
                .PrimaryKey(t => t.LockId);
            
            CreateTable(
                "dbo.SqlWorkflowTransaction",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Instance_Etag = c.String(nullable: false, maxLength: 11, fixedLength: true),
                        Finalized = c.Boolean(),
                        Unlocked = c.Boolean(),
                        CreatedOnDate = c.DateTime(nullable: false, precision: 7),
                        CommittedOnDate = c.DateTime(precision: 7),
                        ExecutionService = c.String(nullable: false, maxLength: 63),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.SqlWorkflowTransaction");
            DropTable("dbo.SqlWorkflowInstanceStoreLock");
            DropTable("dbo.InstanceJournal");
            DropTable("dbo.InstanceFault");
            DropTable("dbo.ExecutionService");
            DropTable("dbo.Bookmark");
            DropTable("dbo.InstanceLink");
            DropTable("dbo.Instance");
        }
    }
}
