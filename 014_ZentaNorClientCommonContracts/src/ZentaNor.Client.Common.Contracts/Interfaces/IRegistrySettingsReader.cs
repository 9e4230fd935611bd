/*
 * Reads named settings as string, boolean or int, with a caller default for boolean and for int,
 * where the int default is 0.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IRegistrySettingsReader
    {
        string ReadStringValue(string keyName);
        bool ReadBooleanValue(string keyName, bool defaultValue);
        int ReadIntValue(string keyName, int defaultValue = 0);
    }
}
