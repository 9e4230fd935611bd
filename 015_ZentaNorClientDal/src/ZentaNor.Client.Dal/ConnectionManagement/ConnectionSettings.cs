/*
 * Combines three settings sources into the local database's path, password, encryption switch and
 * connection type. Nothing is cached; each property reads its source again on every access.
 */
using System.IO;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Dal.ConnectionManagement.Interfaces;

namespace ZentaNor.Client.Dal.ConnectionManagement
{
    /// <summary>
    /// Where the local database lies, its password and how it is shared, from the client's settings
    /// </summary>
    public class ConnectionSettings : IConnectionSettings
    {
        /// <summary>
        /// The file name is fixed; only the folder comes from the settings.
        /// </summary>
        private const string DataBaseFileName = "EchoingStorage.db";

        private readonly IDataBasePasswordSettings dataBasePasswordSettings;
        private readonly IDataBaseConnectionSettings dataBaseConnectionSettings;
        private readonly IEchoingSettings echoingSettings;

        public ConnectionSettings(IDataBasePasswordSettings dataBasePasswordSettings,
                                  IDataBaseConnectionSettings dataBaseConnectionSettings,
                                  IEchoingSettings echoingSettings)
        {
            this.dataBasePasswordSettings = dataBasePasswordSettings;
            this.dataBaseConnectionSettings = dataBaseConnectionSettings;
            this.echoingSettings = echoingSettings;
        }

        /// <summary>
        /// Path.Combine throws if the folder path is null.
        /// </summary>
        public string DataBaseFilePath => Path.Combine(echoingSettings.DataBaseFolderPath, DataBaseFileName);

        public string Password => dataBasePasswordSettings.DataBaseProtectionPassword;

        /// <summary>
        /// True turns encryption off.
        /// </summary>
        public bool IsDbEncryptionDisabled => dataBaseConnectionSettings.DisableDatabaseEncryption;

        public DataBaseConnectionType ConnectionType => dataBaseConnectionSettings.DataBaseConnectionType;
    }
}
