namespace ZentaNor.Client.Dal.ConnectionManagement.Interfaces
{
    /// <summary>
    /// Hands out the connection to the local database and takes it back
    /// </summary>
    public interface IDataBaseConnector<TConnection>
    {
        TConnection GetConnection();

        void ReleaseConnectionIfNeeded(TConnection connection);
    }
}
