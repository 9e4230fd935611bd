/*
 * Moves existing document tables aside and creates fresh, empty tables under their old names, as
 * an Entity Framework 6 code-based migration. Up runs each step in order. Every rename goes
 * through RenameTableImpl, which turns a table's schema-qualified name into its bare name plus the
 * "_origin" suffix. The Prepare methods rename a table and then recreate it with a new column
 * layout. The five plain renames only set their tables aside, and no replacement is created in
 * this migration. Down always throws, so this step cannot be reverted through migrations.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.Data.Entity.Migrations;
    
    public sealed partial class PrepareDocumentIdentityMigration_RenameAndCreateTables : DbMigration
    {
        /// <summary>
        /// Joined directly to bare table names to build the qualified name of the table being
        /// renamed, so it keeps its trailing dot.
        /// </summary>
        private const string SchemaName = "dbo.";
        
        /// <summary>
        /// Appended to a bare table name to give the name that an existing table is renamed to.
        /// </summary>
        private const string OriginSuffix = "_origin";
        
        /// <summary>
        /// Every Prepare method renames its table before creating the new one, because the new
        /// table reuses the old name, which must be free first. The order of the calls here is the
        /// order in which the schema changes are applied.
        /// </summary>
        public override void Up()
        {
            MigrationHelper.Logger.Trace("Started PrepareDocumentIdentityMigration_RenameAndCreateTables migration.");

            PrepareDocumentsTable();
            PrepareCustomProfileAttributesTable();
            PrepareDocumentVersionsTable();
            RenameTableImpl(SchemaName, "DocumentAttachments");
            RenameTableImpl(SchemaName, "DocumentMiscellaneous");
            RenameTableImpl(SchemaName, "DocumentLinks");
            RenameTableImpl(SchemaName, "DocumentDocumentLocations");
            RenameTableImpl(SchemaName, "EmailProfileAttributes");
            PrepareEmailProfileAttachmentsTable();
        }

        public override void Down()
        {
            // Any migration run that needs this step reverted fails with this exception instead of
            // undoing the renames and the created tables.
            throw new System.NotSupportedException("Downgrade migrations are not supported.");
        }

        /// <summary>
        /// Builds the old name with the schema and the new name without it. For example, "dbo." and
        /// "DocumentLinks" give "dbo.DocumentLinks", renamed to "DocumentLinks_origin". RenameTable
        /// takes a bare new name, and the table stays in its schema. The schema argument only
        /// affects the old name.
        /// </summary>
        private void RenameTableImpl(string schema, string tableNameWithoutSchema)
        {
            var oldTable = schema + tableNameWithoutSchema;
            var newTable = tableNameWithoutSchema + OriginSuffix;
            MigrationHelper.Logger.Trace($"Renaming table {oldTable} to {newTable}.");
            RenameTable(oldTable, newTable);
        }

        private void PrepareDocumentsTable()
        {
            MigrationHelper.Logger.Trace("Preparing 'Documents' table");
            // After this rename, "dbo.Documents" is free, so the CreateTable below builds a new,
            // empty table while the old rows stay in Documents_origin.
            RenameTableImpl(SchemaName, "Documents");
            // Id is database-generated through identity. ExternalId and ExternalVersionNumber are
            // fixed-length, non-Unicode columns of 14 and 11 characters, so shorter values are
            // padded to that width by the column type.
            CreateTable(
                "dbo.Documents",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        ExternalId = c.String(nullable: false, maxLength: 14, fixedLength: true, unicode: false),
                        ExternalVersionNumber = c.String(nullable: false, maxLength: 11, fixedLength: true, unicode: false),
                        Extension = c.String(nullable: false, maxLength: 512, unicode: false),
                        Size = c.Long(nullable: false),
                        VersionNumber = c.Long(nullable: false),
                        OwnerId = c.String(maxLength: 1000),
                        State = c.Int(nullable: false),
                        CheckoutState = c.Int(nullable: false),
                        OldExternalId = c.Long(nullable: false),
                        OwnerTransportId = c.String(nullable: false),
                        GlobalUpdateCount = c.String(),
                        ProviderTransportId = c.String(),
                        AccessDatetime = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        HashCode = c.String(),
                        OwnerDefaultsToCreator = c.String(),
                        CreateDatetime = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        UpdateDatetime = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                    });
        }
        
        private void PrepareCustomProfileAttributesTable()
        {
            MigrationHelper.Logger.Trace("Preparing 'CustomProfileAttributes' table");
            // This rename has to happen before the CreateTable below can reuse the
            // CustomProfileAttributes name.
            RenameTableImpl(SchemaName, "CustomProfileAttributes");
            // Id is an identity column and the sole primary key. DocumentProfileAttributesId is a
            // plain non-null long column, and no foreign key is declared for it here.
            CreateTable(
                "dbo.CustomProfileAttributes",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        DocumentProfileAttributesId = c.Long(nullable: false),
                        SubclassType = c.Int(nullable: false),
                        SerializedName = c.String(),
                        JsonDataStoredAttributeDataType = c.Short(nullable: false),
                        CreateDatetime = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                    })
                .PrimaryKey(t => t.Id);
        }
        
        private void PrepareDocumentVersionsTable()
        {
            MigrationHelper.Logger.Trace("Preparing 'DocumentVersions' table");
            // This rename has to happen before the CreateTable below can reuse the
            // DocumentVersions name.
            RenameTableImpl(SchemaName, "DocumentVersions");
            // Id is not an identity column, and the primary key is the pair of Id and
            // VersionNumber. One Id can therefore have one row per version number, and whoever
            // inserts a row must supply Id explicitly.
            CreateTable(
                    "dbo.DocumentVersions",
                    c => new
                    {
                        Id = c.Long(nullable: false),
                        VersionNumber = c.Int(nullable: false),
                        SubVersionNumber = c.Int(nullable: false),
                        IsCurrent = c.Boolean(nullable: false),
                        IsHeadVersion = c.Boolean(nullable: false),
                        SourceFolderId = c.String(maxLength: 450),
                        Size = c.Long(nullable: false),
                        CreateDate = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        CheckInComments = c.String(maxLength: 1000),
                        Keywords = c.String(),
                        Extension = c.String(nullable: false),
                        Display = c.String(maxLength: 1000),
                        Client = c.String(),
                        Matter = c.String(),
                        ModifyDate = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        Cabinet = c.String(),
                        Os = c.String(),
                        CreateDatetime = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        Abstract = c.String(maxLength: 512),
                        UpdateDatetime = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                    })
                .PrimaryKey(t => new { t.Id, t.VersionNumber });
        }
        
        private void PrepareEmailProfileAttachmentsTable()
        {
            MigrationHelper.Logger.Trace("Preparing 'EmailProfileAttachments' table");
            // EmailProfileAttachments is the last table moved aside in Up, after the plain
            // renames.
            RenameTableImpl(SchemaName, "EmailProfileAttachments");
            // Id is an identity primary key. EmailProfileId and AttachmentDocId are required
            // columns, and no foreign key or index is declared for them in this migration.
            CreateTable(
                "dbo.EmailProfileAttachments",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        EmailProfileId = c.Long(nullable: false),
                        AttachmentDocId = c.String(nullable: false),
                        CreateDatetime = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                    })
                .PrimaryKey(t => t.Id);
        }
    }
}
