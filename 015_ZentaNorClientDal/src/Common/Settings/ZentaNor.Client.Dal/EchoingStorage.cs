/*
 * An Entity Framework context over a SQL Server Compact database file, plus static helpers for raw
 * SQL reads and for recognising database access failures. Both the context constructor and
 * ExecuteReader get their connection from GetDbConnection. That method prefers the configured
 * connection string and otherwise points at the database file under the root folder.
 * OnModelCreating gives every entity type an explicit dbo table name, and the IDbContext members
 * forward to DbContext so repositories can work through the interface.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;

using ZentaNor.Client.Dal.Abstract;
using ZentaNor.Client.Dal.Models;
using ZentaNor.Client.Dal.Properties;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using System.Data;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Data.SqlServerCe;

namespace ZentaNor.Client.Dal
{
    public class EchoingStorage : DbContext, IDbContext
    {
        #region Internal static Methods

        /// <summary>
        /// Returns true when the exception, or its direct inner exception, is a SqlCeException with
        /// at least one error whose native code is in errorCodesForDdAccess. Deeper inner
        /// exceptions are not searched.
        /// </summary>
        public static bool IsDataBaseAccessException(Exception ex)
        {
            var sqlCException = ex as SqlCeException ?? ex.NullCheck(e => e.InnerException as SqlCeException);
            return sqlCException != null && sqlCException.Errors.Cast<SqlCeError>().Any(err => errorCodesForDdAccess.Contains(err.NativeError));
        }

        /// <summary>
        /// This is an iterator: nothing runs until enumeration starts, and the connection stays
        /// open until the loop finishes or the enumerator is disposed. Each item is the same reader
        /// moved to the next row, so callers must read its columns before advancing and must not
        /// keep the items.
        /// </summary>
        internal static IEnumerable<DbDataReader> ExecuteReader(string sqlFormatter, params object[] args)
        {
            // With params, a call that passes no extra arguments gives an empty array, not null.
            // The text still goes through string.Format, so any literal braces in it must be
            // doubled.
            var sql = args != null ? string.Format(sqlFormatter, args) : sqlFormatter;
            using (SqlCeConnection connection = GetDbConnection())
            {
                using (var command = new SqlCeCommand(sql, connection))
                {
                    connection.Open();
                    using (SqlCeDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            yield return reader;
                    }
                    connection.Close();
                }
            }
        }
        #endregion

        #region private static Methods

        /// <summary>
        /// A non-empty DatabaseConnectionString setting takes priority. Otherwise the connection
        /// string is built from CONNECTION_STRING_FORMAT, with the data source set to
        /// EchoingStorage.sdf inside the root folder.
        /// </summary>
        private static SqlCeConnection GetDbConnection()
        {
            return !string.IsNullOrEmpty(Settings.Default.DatabaseConnectionString)
                ? new SqlCeConnection(Settings.Default.DatabaseConnectionString)
                : new SqlCeConnection(string.Format(CONNECTION_STRING_FORMAT, Path.Combine(FileSystemPathsProvider.GetRootFolder(), DATABASE_NAME)));
        }

        #endregion

        #region Private fields


        private const string CONNECTION_STRING_FORMAT = "Data Source={0};Persist Security Info=False; Password='<DATABASE_PASSWORD>'";
        private const string DATABASE_NAME = "EchoingStorage.sdf";

        private const int SSCE_M_FILENOTFOUND = 25046;
        private const int SSCE_M_FILESHAREVIOLATION = 25035;
        private const int SSCE_M_INVALIDPATH = 25009;
        /// <summary>
        /// These are the native error codes that IsDataBaseAccessException treats as database
        /// access failures.
        /// </summary>
        private static readonly int[] errorCodesForDdAccess = { SSCE_M_FILENOTFOUND, SSCE_M_FILESHAREVIOLATION, SSCE_M_INVALIDPATH };
        #endregion

        #region Constructor

        /// <summary>
        /// Passing true makes the context own the new connection and dispose it when the context
        /// itself is disposed.
        /// </summary>
        public EchoingStorage() : base(GetDbConnection(), true) { }

        #endregion

        /// <summary>
        /// Each entity gets an explicit table in the dbo schema, so table names do not depend on
        /// convention. DocumentEchoInfoEntity.State is also mapped to the StateValue column.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<NdProfileAttributeEntity>().ToTable("NdProfileAttributes", "dbo");
            modelBuilder.Entity<NdDocumentEchoInfoEntity>().ToTable("NdDocumentEchoInfoes", "dbo");
            modelBuilder.Entity<DocumentEchoInfoEntity>().ToTable("DocumentEchoInfoes", "dbo");
            modelBuilder.Entity<DocumentEchoInfoEntity>().Property(info => info.State).HasColumnName("StateValue");
            modelBuilder.Entity<UserInfoEntity>().ToTable("EchoingUserInfoes", "dbo");
            modelBuilder.Entity<RecentLocationEntity>().ToTable("RecentLocations", "dbo");
            modelBuilder.Entity<RecentProfileTemplateEntity>().ToTable("RecentProfileTemplates", "dbo");
            modelBuilder.Entity<RecentProfileAttributeEntity>().ToTable("RecentProfileAttributes", "dbo");
            modelBuilder.Entity<DialogViewOptionsEntity>().ToTable("UISettings", "dbo");
            modelBuilder.Entity<AdvancedSearchEntity>().ToTable("AdvancedSearchSettings", "dbo");
            modelBuilder.Entity<CheckedOutDocInfoEntity>().ToTable("CheckedOutDocInfoes", "dbo");
            modelBuilder.Entity<TaskQueueEntity>().ToTable("TaskQueueInfoes", "dbo");
            modelBuilder.Entity<Common.Models.SettingInfo>().ToTable("SettingInfoes", "dbo");
            modelBuilder.Entity<ExtensibilityInfoEntity>().ToTable("ExtensibilityInfoes", "dbo");
            modelBuilder.Entity<DocumentStatusInfoesEntity>().ToTable("DocumentStatusInfoes", "dbo");
            modelBuilder.Entity<DocumentVersionStatusesEntity>().ToTable("DocumentVersionStatuses", "dbo");
            modelBuilder.Entity<OutlookItemLocationMetadataEntity>().ToTable("OutlookItemsLocationsMetadata", "dbo");
            modelBuilder.Entity<CommonRecentLocationEntity>().ToTable("CommonRecentLocations", "dbo");
            modelBuilder.Entity<SuggestiveRecentLocationEntity>().ToTable("SuggestiveRecentLocations", "dbo");
            modelBuilder.Entity<CustomProfileColumnEntity>().ToTable("CustomProfileColumns", "dbo");
            modelBuilder.Entity<AuthenticationDataEntity>().ToTable("AuthenticationData", "dbo");
            modelBuilder.Entity<DocumentAttachmentEchoInfoEntity>().ToTable("DocumentAttachmentEchoInfoes", "dbo");
        }

        #region Implementation of IDbContext

        /// <summary>
        /// These explicit interface members forward to the inherited DbContext methods, so the
        /// context can be used through IDbContext.
        /// </summary>
        DbSet<TEntity> IDbContext.Set<TEntity>()
        {
            return Set<TEntity>();
        }

        DbEntityEntry<TEntity> IDbContext.Entry<TEntity>(TEntity entity)
        {
            return Entry(entity);
        }

        #endregion
    }
}
