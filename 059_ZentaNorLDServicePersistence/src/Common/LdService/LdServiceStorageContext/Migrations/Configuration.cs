/*
 * Configures Entity Framework 6 migrations for LdServiceStorageDbContext, so schema changes apply
 * only through explicit migration classes, and seeding adds no data.
 */
namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    public sealed partial class Configuration :DbMigrationsConfiguration<LdServiceStorageDbContext>
    {
        public Configuration()
        {
            // With this off, model changes need an added migration class before the database
            // schema follows them.
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(LdServiceStorageDbContext context)
        {
        }
    }
}
