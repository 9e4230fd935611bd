/*
 * Schema migration whose Up step removes the foreign keys to and from the document table and
 * related tables, then drops the document indexes and several other indexes; nothing is recreated
 * here. Down always throws, so the migrator cannot step back past this migration. The metadata
 * half of the class supplies the migration id and the stored target model.
 */
using System;
using System.Data.Entity.Migrations;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    public sealed partial class PrepareDocumentIdentityMigration_DropIndexesAndKeys : DbMigration
    {
        public override void Up()
        {
            // The trace calls run when EF invokes Up to collect the queued operations. The
            // migrator executes the SQL afterwards, so these two messages bracket that collection
            // rather than the database work itself.
            MigrationHelper.Logger.Trace("Started migration to support BigInt to identity columns.");

            // Foreign keys are removed before the indexes below. With only table and column names
            // given, EF derives the constraint name. For example, Documents/CabinetId/Cabinets
            // gives FK_dbo.Documents_dbo.Cabinets_CabinetId, so the existing database names must
            // follow that pattern.
            DropForeignKey("dbo.Documents", "CabinetId", "dbo.Cabinets");
            DropForeignKey("dbo.CustomProfileAttributes", "DocumentId", "dbo.Documents");
            DropForeignKey("dbo.DocumentAcls", "DocumentId", "dbo.Documents");
            DropForeignKey("dbo.EmailProfileAttachments", "EmailProfileAttributeId", "dbo.EmailProfileAttributes");
            DropForeignKey("dbo.DocumentVersions", "Id", "dbo.Documents");
            DropForeignKey("dbo.DocumentAttachments", "Id", "dbo.Documents");
            DropForeignKey("dbo.DocumentLinks", "DocumentId", "dbo.Documents");
            DropForeignKey("dbo.DocumentMiscellaneous", "Id", "dbo.Documents");
            DropForeignKey("dbo.EmailProfileAttributes", "Id", "dbo.Documents");
            DropForeignKey("dbo.DocumentDocumentLocations", "Document_Id", "dbo.Documents");
            DropForeignKey("dbo.DocumentDocumentLocations", "DocumentLocation_EnvelopeId", "dbo.DocumentLocations");

            // The string overload drops an index by its explicit name. The array overloads below
            // derive the name from the columns, for example { "CabinetId" } gives IX_CabinetId.
            DropIndex("dbo.Documents", "IU_DocumentIdCabinetId");
            DropIndex("dbo.Documents", new[] { "CabinetId" });
            DropIndex("dbo.Documents", new[] { "UpdatedUtc" });
            DropIndex("dbo.CustomProfileAttributes", new[] { "DocumentId" });
            DropIndex("dbo.CustomProfileAttributes", new[] { "ProfileAttributeDefinitionId" });
            DropIndex("dbo.DocumentAcls", new[] { "DocumentId" });
            DropIndex("dbo.EmailProfileAttachments", new[] { "EmailProfileAttributeId" });
            DropIndex("dbo.DocumentVersions", new[] { "Id" });
            DropIndex("dbo.DocumentVersions", new[] { "FilePath" });
            DropIndex("dbo.DocumentAttachments", new[] { "FilePath" });
            DropIndex("dbo.DocumentLinks", new[] { "DocumentId" });
            DropIndex("dbo.DocumentMiscellaneous", new[] { "Id" });
            DropIndex("dbo.EmailProfileAttributes", new[] { "Id" });
            DropIndex("dbo.DocumentDocumentLocations", new[] { "DocumentLocation_EnvelopeId" });
            DropIndex("dbo.DocumentDocumentLocations", new[] { "Document_Id" });
            DropIndex("dbo.LookupSyncSessions", new[] { "ProfileAttributeDefinitionId" });
            DropIndex("dbo.ProfileAttributeDefinitionCabinets", new[] { "ProfileAttributeDefinition_Id" });
            DropIndex("dbo.RepositoryUsers", new[] { "Repository_Id" });
            DropIndex("dbo.Cabinets", new[] { "SyncStatusId" });

            MigrationHelper.Logger.Trace("Finished PrepareDocumentIdentityMigration_DropIndexesAndKeys migration.");
        }

        public override void Down()
        {
            // Any downgrade whose target is older than this migration stops here with an
            // exception.
            throw new NotSupportedException("Downgrade migrations are not supported.");
        }
    }
}
