namespace ZentaNor.SyncClient.Common.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Common;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Globalization;
    using System.Linq;
    using System.Resources;
    using ZentaNor.SyncClient.Common.DAL;

    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class ReplaceCircuitBreakerActivityOccurrenceDateTimeWithTicks : DbMigration, IMigrationMetadata
    {
        private const string CIRCUIT_BREAKER_ACTIVITY_OCCURENCE_DATE_SELECT_QUERY  = "SELECT UniqueIdentifier, OccurrenceDateTimeUtc FROM CircuitBreakerActivities";
        private const string SET_CIRCUIT_BREAKER_ACTIVITY_OCCURENCE_DATE_TICKS_QUERY_FORMAT = "UPDATE CircuitBreakerActivities SET [OccurrenceDateTimeUtcTicks] = '{0}' WHERE [UniqueIdentifier] = '{1}'";
        
        private const string CIRCUIT_BREAKER_ACTIVITY_OCCURENCE_TICKS_SELECT_QUERY  = "SELECT UniqueIdentifier, OccurrenceDateTimeUtcTicks FROM CircuitBreakerActivities";
        private const string SET_CIRCUIT_BREAKER_ACTIVITY_OCCURENCE_DATE_QUERY_FORMAT = "UPDATE CircuitBreakerActivities SET [OccurrenceDateTimeUtc] = '{0}' WHERE [UniqueIdentifier] = '{1}'";

        public override void Up()
        {
            AddColumn("dbo.CircuitBreakerActivities", "OccurrenceDateTimeUtcTicks", c => c.Long(nullable: false));
            foreach (var activity in NdSyncStorage.ExecuteReader(CIRCUIT_BREAKER_ACTIVITY_OCCURENCE_DATE_SELECT_QUERY).Select(reader =>
            {
                var uniqueIdentifier = reader.GetGuid(reader.GetOrdinal("UniqueIdentifier"));
                var occurrenceDateTime = reader.GetDateTime(reader.GetOrdinal("OccurrenceDateTimeUtc"));
                occurrenceDateTime = DateTime.SpecifyKind(occurrenceDateTime, DateTimeKind.Utc);
                return new
                {
                    ActivityKey = uniqueIdentifier,
                    ActivityOccurrenceDateTimeUtc = occurrenceDateTime
                };
            }).ToList())
            {
                Sql(string.Format(SET_CIRCUIT_BREAKER_ACTIVITY_OCCURENCE_DATE_TICKS_QUERY_FORMAT, activity.ActivityOccurrenceDateTimeUtc.Ticks, activity.ActivityKey));
            }
            DropColumn("dbo.CircuitBreakerActivities", "OccurrenceDateTimeUtc");
        }

        public override void Down()
        {
            AddColumn("dbo.CircuitBreakerActivities", "OccurrenceDateTimeUtc", c => c.DateTime(nullable: false));
            foreach (var activity in NdSyncStorage.ExecuteReader(CIRCUIT_BREAKER_ACTIVITY_OCCURENCE_TICKS_SELECT_QUERY).Select(reader =>
            {
                var uniqueIdentifier = reader.GetGuid(reader.GetOrdinal("UniqueIdentifier"));
                var occurrenceDateTimeUtcTicks = reader.GetInt64(reader.GetOrdinal("OccurrenceDateTimeUtcTicks"));
                return new
                {
                    ActivityKey = uniqueIdentifier,
                    ActivityOccurrenceDateTimeUtc = new DateTime(occurrenceDateTimeUtcTicks, DateTimeKind.Utc)
                };
            }).ToList())
            {
                Sql(string.Format(SET_CIRCUIT_BREAKER_ACTIVITY_OCCURENCE_DATE_QUERY_FORMAT, activity.ActivityOccurrenceDateTimeUtc.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), activity.ActivityKey));
            }
            DropColumn("dbo.CircuitBreakerActivities", "OccurrenceDateTimeUtcTicks");
        }

        string IMigrationMetadata.Id
        {
            get { return "201711231402419_ReplaceCircuitBreakerActivityOccurrenceDateTimeWithTicks"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new ResourceManager(typeof(ReplaceCircuitBreakerActivityOccurrenceDateTimeWithTicks));
    }
}
