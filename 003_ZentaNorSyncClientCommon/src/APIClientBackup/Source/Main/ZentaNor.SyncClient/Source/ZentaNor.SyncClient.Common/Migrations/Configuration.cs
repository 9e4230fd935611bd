using ZentaNor.SyncClient.Common.DAL;

namespace ZentaNor.SyncClient.Common.Migrations
{
    using System.Data.Entity.Migrations;
    internal sealed class Configuration : DbMigrationsConfiguration<NdSyncStorage>
    {
        public Configuration()
        {
            // Schema changes must come from explicit migration classes; model changes without one
            // are not applied automatically.
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(NdSyncStorage context)
        {
            //  This method will be called after migrating to the latest version.

            //  You can use the DbSet<T>.AddOrUpdate() helper extension method 
            //  to avoid creating duplicate seed data.
        }
    }
}
