/*
 * Copies rows from a dbo table's "_origin" copy into the new table of the same name, in batches
 * keyed on an identity column. A subclass passes the table name to the constructor and sets
 * Columns before Up runs. Up builds one SQL script from those fields and the column list, then
 * runs it outside the migration transaction.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Text;
    using ZentaNor.LDService.Common.Annotations;
    using ZentaNor.LDService.Common.Helpers;

    /// <summary>
    /// When you change Type or Nullable field for Entity (Table) you must create new table and copy data.
    /// It provide you functionality to do this step.
    /// </summary>
    public abstract class DbInsertIntoSelectFromDataMigration : DbMigration
    {
        private const string OriginSuffix = "_origin";

        private readonly string identityTableName;
        private readonly string identityColumnName;
        private readonly string renamedTableName;
        private readonly string setIdentityInsertOn;
        private readonly string setIdentityInsertOff;
        private readonly string tableName;

        /// <summary>
        /// When identityTableName is given, IDENT_CURRENT reads that table instead of the renamed
        /// one. When setIdentityInsert is true, the copied identity values can be inserted
        /// explicitly into the target.
        /// </summary>
        protected DbInsertIntoSelectFromDataMigration([NotNullOrWhiteSpace] string tableNameWithoutSchema,
            [CanBeNull] string identityTableName = null, bool setIdentityInsert = false, string identityColumnName = "Id")
        {
            this.identityTableName = identityTableName;
            this.identityColumnName = identityColumnName;
            tableName = "dbo." + tableNameWithoutSchema;
            renamedTableName = tableName + OriginSuffix;
            setIdentityInsertOn = setIdentityInsert ? $"SET IDENTITY_INSERT {tableName} ON" : string.Empty;
            setIdentityInsertOff = setIdentityInsert ? $"SET IDENTITY_INSERT {tableName} OFF" : string.Empty;
        }

        /// <summary>
        /// Must hold at least one column name before Up runs; an empty array makes the Remove call
        /// in GetColumnsList throw.
        /// </summary>
        protected string[] Columns { get; set; }

        public override void Up()
        {
            MigrationHelper.Logger.Trace($"Copying data from {renamedTableName} table to {tableName}.");

            var selectColumnsList = GetColumnsList();
            
            // The target is truncated first, then each pass copies the ids in (id_control,
            // id_control + batchSize]. With a batch size of 1000 and a current identity of 2500,
            // three passes cover 1 to 3000 and the loop stops at 3000. A failed batch prints a
            // marker and rethrows.
            Sql($@"
TRUNCATE TABLE {tableName}

{setIdentityInsertOn}

DECLARE @batchSize INT
DECLARE @id_control BIGINT
DECLARE @maxIdentity BIGINT

SET @batchSize = {EnvironmentHelper.SqlBigIntMigrationBatchSize} -- How many rows you want to operate per batch
SET @id_control = 0 -- current batch 
SET @maxIdentity = IDENT_CURRENT ('{identityTableName ?? renamedTableName}')

WHILE (@id_control < @maxIdentity)
BEGIN
    BEGIN TRY
        INSERT INTO {tableName}
                    ({selectColumnsList})
        SELECT {selectColumnsList}
        FROM {renamedTableName}
        WHERE [{identityColumnName}] > @id_control AND [{identityColumnName}] <= @id_control + @batchSize

       -- next batch
       SET @id_control = @id_control + @batchSize
    END TRY

    BEGIN CATCH
        PRINT '--- FAILED TO MIGRATE TABLE ---';
        THROW;
    END CATCH
END

{setIdentityInsertOff}
", suppressTransaction: true);
        }

        public override void Down()
        {
            throw new System.NotSupportedException("Downgrade migrations are not supported.");
        }

        private string GetColumnsList()
        {
            var sb = new StringBuilder();
            foreach (string column in Columns)
            {
                sb.Append("[")
                    .Append(column)
                    .Append("],");
            }

            // Drops the trailing comma, so {"Id","Name"} gives "[Id],[Name]".
            return sb.Remove(sb.Length - 1, 1)
                .ToString();
        }
    }
}
