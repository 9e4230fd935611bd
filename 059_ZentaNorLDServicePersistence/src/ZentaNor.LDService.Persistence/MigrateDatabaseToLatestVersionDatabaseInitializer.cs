/*
 * Database initializer that first creates the database if it is absent and then lets Entity
 * Framework's migrate-to-latest initializer apply any pending migrations to it.
 */
using System.Data.Entity;
using System.Data.Entity.Migrations;

namespace ZentaNor.LDService.Persistence
{
    internal class MigrateDatabaseToLatestVersionDatabaseInitializer<TContext, TMigrationsConfiguration> : MigrateDatabaseToLatestVersion<TContext, TMigrationsConfiguration>
        where TContext : DbContext
        where TMigrationsConfiguration : DbMigrationsConfiguration<TContext>, new()
    {
        public override void InitializeDatabase(TContext context)
        {
            context.CreateDatabaseIfNotExists();
            base.InitializeDatabase(context);
        }
    }
}
