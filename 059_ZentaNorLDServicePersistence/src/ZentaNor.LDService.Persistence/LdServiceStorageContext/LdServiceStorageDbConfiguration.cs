/*
 * When the environment flag is set, registers EF's SqlAzureExecutionStrategy for the SqlClient
 * provider so transient SQL failures are retried; otherwise EF defaults apply.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext
{
    using System.Data.Entity;
    using System.Data.Entity.SqlServer;

    using ZentaNor.LDService.Common.Helpers;

    public class LdServiceStorageDbConfiguration : DbConfiguration
    {
        public LdServiceStorageDbConfiguration()
        {
            if (EnvironmentHelper.UseSqlAzureExecutionStrategy)
            {
                SetExecutionStrategy("System.Data.SqlClient", () => new SqlAzureExecutionStrategy());
            }
        }
    }
}
