/*
 * Registers Entity Framework's SQL Azure execution strategy, which retries transient failures, for
 * the SqlClient provider only when the environment flag turns it on.
 */
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using ZentaNor.LDService.Common.Helpers;

namespace ZentaNor.LDService.Persistence
{
    public class DatabaseConfiguration : DbConfiguration
    {
        public DatabaseConfiguration()
        {
            if (EnvironmentHelper.UseSqlAzureExecutionStrategy)
            {
                SetExecutionStrategy("System.Data.SqlClient", () => new SqlAzureExecutionStrategy());
            }
        }
    }
}
