using LiteDB;

namespace ZentaNor.Client.Dal.ConnectionManagement.Interfaces
{
    /// <summary>
    /// Base class for all DatabaseConnectors working with LiteDB
    /// </summary>
    public abstract class BaseLiteDbConnector : IDataBaseConnector<ILiteDatabase>
    {
        private readonly IConnectionSettings connectionSettings;
        private readonly IConnectionStringBuilder connectionStringBuilder;

        protected ILiteDatabase LiteDbConnection { get; set; }

        public BaseLiteDbConnector(IConnectionSettings connectionSettings, IConnectionStringBuilder connectionStringBuilder)
        {
            this.connectionSettings = connectionSettings;
            this.connectionStringBuilder = connectionStringBuilder;
        }

        public ILiteDatabase GetConnection()
        {
            // Opened on the first call only. Later calls return the same instance until a subclass
            // replaces or clears LiteDbConnection.
            if (LiteDbConnection == null)
            {
                // Global mapper setting: enums are stored as integers for every LiteDB mapping in
                // the process, not just this connector.
                BsonMapper.Global.EnumAsInteger = true;
                // With encryption disabled, the connection string carries no password.
                var connectionString = connectionSettings.IsDbEncryptionDisabled
                    ? connectionStringBuilder.ConnectionStringWithoutPassword(connectionSettings)
                    : connectionStringBuilder.ConnectionString(connectionSettings);

                LiteDbConnection = new LiteDatabase(connectionString);
            }

            return LiteDbConnection;
        }
        /// <summary>
        /// Not strictly necessary, but nice to have. 
        /// Frees the connection to the LiteDB database if there are no instances of the application for this user running.
        /// </summary>
        abstract public void ReleaseConnectionIfNeeded(ILiteDatabase connection);
    }
}
