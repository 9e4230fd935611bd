using LiteDB;
using ZentaNor.Client.Dal.ConnectionManagement.Interfaces;

namespace ZentaNor.Client.Dal.ConnectionManagement
{
    /// <summary>
    /// Connector for a database that the client shares with the add-ins: LiteDB opens and closes the file around each operation
    /// </summary>
    public class SharedLiteDbConnector : BaseLiteDbConnector
    {
        public SharedLiteDbConnector(IConnectionSettings connectionSettings, IConnectionStringBuilder connectionStringBuilder)
            : base(connectionSettings, connectionStringBuilder)
        {
        }

        public override void ReleaseConnectionIfNeeded(ILiteDatabase connection)
        {
            // a shared connection holds no file open between operations: it stays for the next unit of work
        }
    }
}
