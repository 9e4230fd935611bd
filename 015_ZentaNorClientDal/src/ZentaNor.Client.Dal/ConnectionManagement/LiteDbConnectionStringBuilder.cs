/*
 * Builds LiteDB connection strings from connection settings. The password-free form also creates
 * the folder of the database file, and the full form appends the quoted password to that same
 * string.
 */
using System.IO;
using ZentaNor.Client.Dal.ConnectionManagement.Interfaces;

namespace ZentaNor.Client.Dal.ConnectionManagement
{
    public class LiteDbConnectionStringBuilder : IConnectionStringBuilder
    {
        public string ConnectionString(IConnectionSettings connectionSettings)
        {
            return $"{ConnectionStringWithoutPassword(connectionSettings)};Password=\"{connectionSettings.Password}\"";
        }

        public string ConnectionStringWithoutPassword(IConnectionSettings connectionSettings)
        {
            // Makes sure the folder exists so LiteDB can create the file in it. This runs on every
            // call, including calls made through ConnectionString.
            Directory.CreateDirectory(Path.GetDirectoryName(connectionSettings.DataBaseFilePath));
            // The connection type is written as its enum member name in lower case, so a member
            // named Shared becomes Connection=shared.
            return $"Filename=\"{connectionSettings.DataBaseFilePath}\";Connection={connectionSettings.ConnectionType.ToString().ToLowerInvariant()}";
        }
    }
}
