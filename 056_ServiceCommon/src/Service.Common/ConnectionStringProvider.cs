/*
 * Reads connection strings that are stored encrypted in the application configuration and decrypts
 * them with EncryptionProvider.Default. GetDbConnection builds an unopened SqlConnection from the
 * decrypted text. GetCurrentConnectionString re-reads the section and returns the stored value,
 * still encrypted. UpdateConnectionStrings writes one encrypted value under several names into the
 * executable's config file, then refreshes the cached section so later reads see it.
 */
using System.Configuration;
using System.Data.SqlClient;
using ZentaNor.LDService.Common.Encryption;

namespace ZentaNor.LDService.Common
{
    /// <summary>
    /// Reads the connection strings of the application configuration; the installer stores them encrypted for the service account.
    /// </summary>
    public static class ConnectionStringProvider
    {
        private const string ConnectionStringsSection = "connectionStrings";

        public static string GetDecryptedConnectionString(string name)
        {
            var connectionString = ConfigurationManager.ConnectionStrings[name]?.ConnectionString;
            if (connectionString == null)
            {
                // A missing name throws here rather than passing null to the decryptor.
                throw new ConfigurationErrorsException($"Connection string '{name}' is not configured.");
            }

            return EncryptionProvider.Default.Decrypt(connectionString);
        }

        public static SqlConnection GetDbConnection(string name)
        {
            return new SqlConnection(GetDecryptedConnectionString(name));
        }

        public static string GetCurrentConnectionString(string name)
        {
            // Without the refresh, ConfigurationManager returns the section it cached when it
            // first read it, and misses changes saved since.
            ConfigurationManager.RefreshSection(ConnectionStringsSection);
            return ConfigurationManager.ConnectionStrings[name]?.ConnectionString;
        }

        public static void UpdateConnectionStrings(string connectionStringEncrypted, string providerName, params string[] names)
        {
            var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            foreach (var name in names)
            {
                var setting = configuration.ConnectionStrings.ConnectionStrings[name];
                // Names not yet present are added and existing ones are overwritten in place. A
                // name repeated in names is therefore added once and then updated.
                if (setting == null)
                {
                    configuration.ConnectionStrings.ConnectionStrings.Add(new ConnectionStringSettings(name, connectionStringEncrypted, providerName));
                }
                else
                {
                    setting.ConnectionString = connectionStringEncrypted;
                    setting.ProviderName = providerName;
                }
            }

            // Only the modified parts are saved. The refresh makes the next read load the saved
            // file instead of the old cache.
            configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection(ConnectionStringsSection);
        }
    }
}
