/*
 * Defines the first Entity Framework code-first migration, which builds the client database's
 * schema of seven tables. Up creates each table with its columns and primary key, and Down drops
 * the same seven tables in reverse order, so running Down after Up leaves none of them behind. Up
 * declares no foreign keys or indexes, so the database itself does not check links between the
 * tables. The metadata members give Entity Framework this migration's Id and the stored model it
 * compares against when deciding whether the code model has changed.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed class InitialCreate : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// Loads the resources embedded under this class's name; only the Target property reads
        /// from it.
        /// </summary>
        private readonly ResourceManager Resources = new ResourceManager(typeof(InitialCreate));
        
        /// <summary>
        /// Every string column, keys included, is capped at 4000 characters, and only the key
        /// columns and the listed value columns are created NOT NULL.
        /// </summary>
        public override void Up()
        {
            // Keyed by LocalFileName alone, so each local file can have at most one row.
            CreateTable(
                "dbo.DocumentEchoInfoes",
                c => new
                    {
                        LocalFileName = c.String(nullable: false, maxLength: 4000),
                        DocumentName = c.String(maxLength: 4000),
                        SourceDocumentId = c.String(maxLength: 4000),
                        LocalCacheFileName = c.String(maxLength: 4000),
                        LocalCacheFileTimestamp = c.DateTime(nullable: false),
                        LocalCacheFileSizeBytes = c.Int(nullable: false),
                        LocalCacheFileChecksum = c.String(maxLength: 4000),
                        LocalCacheFileChecksumVersion = c.Int(nullable: false),
                        LastEcho = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.LocalFileName);
            
            // The composite key lets the same Id appear once for each RepositoryId, for example Id
            // 5 in two repositories gives two rows.
            CreateTable(
                "dbo.ProfileAttributeDefinitions",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        RepositoryId = c.String(nullable: false, maxLength: 4000),
                        Tag = c.String(maxLength: 4000),
                        Type = c.Int(nullable: false),
                        Order = c.Int(nullable: false),
                        IgnoreOptional = c.Boolean(nullable: false),
                        Required = c.Boolean(nullable: false),
                        Hidden = c.Boolean(nullable: false),
                        Changed = c.Boolean(nullable: false),
                        AttributeDefinitionId = c.Int(nullable: false),
                        AttributeGroupId = c.Int(nullable: false),
                        SecurityGroupId = c.Int(nullable: false),
                        ManagedByAttributeGroup = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => new { t.Id, t.RepositoryId });
            
            // The key pairs an Id with EchoLocalFileName, so one file holds at most one value per
            // Id. No foreign key to DocumentEchoInfoes is declared, so the database accepts a file
            // name that has no row there.
            CreateTable(
                "dbo.ProfileAttributes",
                c => new
                    {
                        Id = c.Int(nullable: false),
                        EchoLocalFileName = c.String(nullable: false, maxLength: 4000),
                        Value = c.String(maxLength: 4000),
                        SecondaryValue = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => new { t.Id, t.EchoLocalFileName });
            
            // One row per user and file. PermissionNoAccess is the only nullable flag here, so it
            // can be true, false or unset, while the other flags are always true or false.
            CreateTable(
                "dbo.NdDocumentPermissions",
                c => new
                    {
                        User = c.String(nullable: false, maxLength: 4000),
                        EchoLocalFileName = c.String(nullable: false, maxLength: 4000),
                        EchoObjectType = c.String(maxLength: 4000),
                        PermissionView = c.Boolean(nullable: false),
                        PermissionDownload = c.Boolean(nullable: false),
                        PermissionChange = c.Boolean(nullable: false),
                        PermissionDelete = c.Boolean(nullable: false),
                        PermissionSubscribe = c.Boolean(nullable: false),
                        PermissionExport = c.Boolean(nullable: false),
                        PermissionAdmin = c.Boolean(nullable: false),
                        PermissionNoAccess = c.Boolean(),
                    })
                .PrimaryKey(t => new { t.User, t.EchoLocalFileName });
            
            // Temporal and DtExpire are nullable, so a row may carry no expiry at all.
            CreateTable(
                "dbo.LookupItems",
                c => new
                    {
                        Key = c.String(nullable: false, maxLength: 4000),
                        Value = c.String(maxLength: 4000),
                        StrValue = c.String(maxLength: 4000),
                        Temporal = c.Boolean(),
                        DtExpire = c.DateTime(),
                        ChherncyTag = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Key);
            
            CreateTable(
                "dbo.SettingInfoes",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 4000),
                        Value = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.EchoingUserInfoes",
                c => new
                    {
                        Id = c.String(nullable: false, maxLength: 4000),
                        FirstName = c.String(maxLength: 4000),
                        LastName = c.String(maxLength: 4000),
                        UserEmail = c.String(maxLength: 4000),
                        DtExpires = c.DateTime(nullable: false),
                        EchoPath = c.String(maxLength: 4000),
                        Active = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        /// <summary>
        /// Drops run in the reverse of the creation order in Up. Dropping a table also deletes
        /// every row it holds.
        /// </summary>
        public override void Down()
        {
            DropTable("dbo.EchoingUserInfoes");
            DropTable("dbo.SettingInfoes");
            DropTable("dbo.LookupItems");
            DropTable("dbo.NdDocumentPermissions");
            DropTable("dbo.ProfileAttributes");
            DropTable("dbo.ProfileAttributeDefinitions");
            DropTable("dbo.DocumentEchoInfoes");
        }
        
        /// <summary>
        /// Entity Framework records this Id in its migration history table and orders migrations by
        /// it, so changing it makes the migration look new.
        /// </summary>
        string IMigrationMetadata.Id
        {
            get { return "201311061405581_InitialCreate"; }
        }
        
        string IMigrationMetadata.Source
        {
            // Returns null, so no source model is supplied for this migration.
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            // Reads the stored model snapshot from the embedded resources. A missing "Target"
            // entry makes this return null.
            get { return Resources.GetString("Target"); }
        }
    }
}
