/*
 * Contract for the local database's location, password, encryption switch and connection type.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Dal.ConnectionManagement.Interfaces
{
    public interface IConnectionSettings
    {
        string DataBaseFilePath { get; }

        string Password { get; }

        bool IsDbEncryptionDisabled { get; }

        DataBaseConnectionType ConnectionType { get; }
    }
}
