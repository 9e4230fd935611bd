/*
 * Read-only database settings: an encryption switch and the connection type.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IDataBaseConnectionSettings
    {
        bool DisableDatabaseEncryption { get; }
		DataBaseConnectionType DataBaseConnectionType { get; }
	}
}
