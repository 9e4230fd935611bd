/*
 * Defines how connection settings become a connection string, either with the password or without
 * it.
 */
namespace ZentaNor.Client.Dal.ConnectionManagement.Interfaces
{
    public interface IConnectionStringBuilder
    {
        string ConnectionString(IConnectionSettings connectionSettings);

        string ConnectionStringWithoutPassword(IConnectionSettings connectionSettings);
    }
}
