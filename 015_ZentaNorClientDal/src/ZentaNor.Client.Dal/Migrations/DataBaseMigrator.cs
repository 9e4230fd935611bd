/*
 * Declares the database migrator, typed over IUnitOfWork, with no members of its own.
 */
namespace ZentaNor.Client.Dal.Migrations
{
    public class DataBaseMigrator : IDataBaseMigrator<IUnitOfWork>
    {
    }
}
