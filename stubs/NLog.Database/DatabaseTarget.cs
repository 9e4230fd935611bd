// Stand-in for NLog.Database: the "Database" target runs its command text once per log event, with each parameter's
// layout rendered for the event, on a connection of the configured ADO.NET provider.
using System.Collections.Generic;
using System.Data.Common;
using NLog.Config;
using NLog.Layouts;

namespace NLog.Targets
{
    [Target("Database")]
    public class DatabaseTarget : Target
    {
        public string DBProvider { get; set; } = "System.Data.SqlClient";

        public Layout ConnectionString { get; set; }

        [RequiredParameter]
        public Layout CommandText { get; set; }

        [ArrayParameter(typeof(DatabaseParameterInfo), "parameter")]
        public IList<DatabaseParameterInfo> Parameters { get; } = new List<DatabaseParameterInfo>();

        protected override void Write(LogEventInfo logEvent)
        {
            // The provider is looked up only by its invariant name through DbProviderFactories,
            // unlike NLog, which also takes short names such as sqlserver, its default.
            var factory = DbProviderFactories.GetFactory(DBProvider);
            using (var connection = factory.CreateConnection())
            {
                connection.ConnectionString = RenderLogEvent(ConnectionString, logEvent);
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = RenderLogEvent(CommandText, logEvent);
                    foreach (var parameter in Parameters)
                    {
                        var dbParameter = command.CreateParameter();
                        dbParameter.ParameterName = parameter.Name;
                        dbParameter.Value = RenderLogEvent(parameter.Layout, logEvent);
                        command.Parameters.Add(dbParameter);
                    }

                    command.ExecuteNonQuery();
                }
            }
        }
    }

    [NLogConfigurationItem]
    public class DatabaseParameterInfo
    {
        [RequiredParameter]
        public string Name { get; set; }

        [RequiredParameter]
        public Layout Layout { get; set; }
    }
}
