/*
 * Builds and runs raw SQL Server statements that apply a retention policy to one cabinet's rows.
 * Both methods number that cabinet's rows newest first in a CTE. A row matches if it is older than
 * Period days and is not the newest row, or if it lies beyond the first Amount rows.
 * ExecuteSqlCommand deletes the matching rows of a given table. GetLastLogDateToDelete returns
 * only the newest Logged time among matching Logs rows, which the caller uses as a delete cutoff.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;

namespace ZentaNor.LDService.SyncService.Jobs.Maintenance.Retention
{
    internal static class RetentionJobHelper
    {
        private const string RowNumberColumnName = "rowNumber";
        private const string CabinetIdSqlParameter = "@cabinetId";
        private const string AmountSqlParameter = "@amount";
        private const string MinDateUtcSqlParameter = "@minDateUtc";
        private const string SqlOrOperator = " OR ";

        public static int ExecuteSqlCommand(
            [NotNull] LdServiceStorageDbContext storageContext,
            [CanBeNull] string cabinetId, 
            [NotNull] RetentionPolicy policy, 
            string tableName, 
            string utcColumnName,
            string cabinetColumnName)
        {
            var parameters = new System.Collections.Generic.List<object>();
            string whereSqlPart;
            // A null id matches rows whose cabinet column is NULL, since "= NULL" never matches in
            // SQL.
            if (cabinetId == null)
            {
                whereSqlPart = "IS NULL";
            }
            else
            {
                whereSqlPart = $"= {CabinetIdSqlParameter}";
                parameters.Add(new SqlParameter(CabinetIdSqlParameter, cabinetId));
            }

            // Table and column names go into the SQL text as given; only values are passed as
            // parameters. Ranking is by Id descending, so a higher Id counts as newer.
            var builder = new StringBuilder(@"WITH record AS
(
    SELECT ROW_NUMBER() OVER (ORDER BY [Id] DESC) AS rowNumber
           ,[Id] 
           ,[" + utcColumnName + @"]
    FROM   [dbo].[" + tableName + @"]
    WHERE  [" + cabinetColumnName + @"] " + whereSqlPart + @"
)
DELETE record WHERE ");
            // Example: with Period 30, rows dated before now minus 30 days are deleted except row
            // 1, so the newest row survives however old it is.
            if (policy.Period > 0)
            {
                builder.Append($"(rowNumber > 1 AND [{utcColumnName}] < {MinDateUtcSqlParameter})").Append(SqlOrOperator);
                var minDateUtc = DateTime.UtcNow.AddDays(-policy.Period);
                parameters.Add(new SqlParameter(MinDateUtcSqlParameter, minDateUtc));
            }
            // Example: Amount 100 deletes rows 101 onward; an Amount of 0 or 1 adds no condition.
            // Conditions are joined by OR, so a row matching either one is deleted.
            if (policy.Amount > 1)
            {
                builder.Append($"(rowNumber > {AmountSqlParameter})").Append(SqlOrOperator);
                parameters.Add(new SqlParameter(AmountSqlParameter, policy.Amount));
            }


            // Strips the separator left after the last appended condition.
            builder.Length -= SqlOrOperator.Length;

            return storageContext.Database.ExecuteSqlCommand(builder.ToString(), parameters.ToArray());
        }

        public static DateTime? GetLastLogDateToDelete([NotNull] LdServiceStorageDbContext storageContext,
            [CanBeNull] string cabinetId, [NotNull] RetentionPolicy policy)
        {
            var parameters = new System.Collections.Generic.List<object>();
            string whereSqlPart;
            // Unlike ExecuteSqlCommand, an empty or whitespace id is also treated as NULL.
            if (string.IsNullOrWhiteSpace(cabinetId))
            {
                whereSqlPart = "IS NULL";
            }
            else
            {
                whereSqlPart = $"= {CabinetIdSqlParameter}";
                parameters.Add(new SqlParameter(CabinetIdSqlParameter, cabinetId));
            }

            // Rows are ranked by Logged itself, descending. With the final ORDER BY, TOP(1)
            // therefore returns the newest qualifying time, and every older log qualifies as well.
            var builder = new StringBuilder(@"WITH record (rowNumber,[Logged]) AS
(
    SELECT ROW_NUMBER() OVER (ORDER BY [Logged] DESC) AS rowNumber
           ,[Logged]
    FROM   [dbo].[Logs]
    WHERE  [CabinetId] " + whereSqlPart + @"
)
SELECT TOP(1) [Logged] FROM record WHERE ");
            if (policy.Period > 0)
            {
                builder.Append($"(rowNumber > 1 AND [Logged] < {MinDateUtcSqlParameter})").Append(SqlOrOperator);
                var minDateUtc = DateTime.UtcNow.AddDays(-policy.Period);
                parameters.Add(new SqlParameter(MinDateUtcSqlParameter, minDateUtc));
            }
            if (policy.Amount > 1)
            {
                builder.Append($"(rowNumber > {AmountSqlParameter})").Append(SqlOrOperator);
                parameters.Add(new SqlParameter(AmountSqlParameter, policy.Amount));
            }


            builder.Length -= SqlOrOperator.Length;
            builder.Append(" ORDER BY [Logged] DESC");

            // When no row qualifies, FirstOrDefault yields null.
            return storageContext.Database.SqlQuery<DateTime?>(builder.ToString(), parameters.ToArray()).FirstOrDefault();
        }
    }
}
