using LiteDB;
using ZentaNor.Client.Dal.ConnectionManagement.Interfaces;

namespace ZentaNor.Client.Dal.ConnectionManagement
{
    /// <summary>
    /// Connector for a database that only this process opens: one connection serves every unit of work while the client runs
    /// </summary>
    public class DirectLiteDbConnector : BaseLiteDbConnector
    {
        public DirectLiteDbConnector(IConnectionSettings connectionSettings, IConnectionStringBuilder connectionStringBuilder)
            : base(connectionSettings, connectionStringBuilder)
        {
        }

        public override void ReleaseConnectionIfNeeded(ILiteDatabase connection)
        {
            // the direct connection is kept open for the other units of work of this process
        }
    }
}
