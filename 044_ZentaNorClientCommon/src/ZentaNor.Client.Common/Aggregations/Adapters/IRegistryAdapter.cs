/*
 * Reads and writes Windows registry keys and values, each call addressed by a RegistryHive and a
 * base path. Every member takes an optional wow6432 flag that defaults to false, and the generic
 * members create or set a value of any type T or read one back as T.
 */
using Microsoft.Win32;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IRegistryAdapter
    {
        void CreateSubKey<T>(RegistryHive registryHive, string baseRegistryPath, string subKeyName, T keyValue, bool wow6432 = false);

        string GetValue(RegistryHive registryHive, string baseRegistryPath, string keyName, bool wow6432 = false);

        string GetDefaultValue(RegistryHive registryHive, string baseRegistryPath, bool wow6432 = false);

        T GetValue<T>(RegistryHive registryHive, string baseRegistryPath, string keyName, bool wow6432 = false);

        string[] GetSubKeyNames(RegistryHive registryHive, string baseRegistryPath, bool wow6432 = false);

        string[] GetValueNames(RegistryHive registryHive, string baseRegistryPath, bool wow6432 = false);

        bool KeyExists(RegistryHive registryHive, string baseRegistryPath, bool wow6432 = false);

        void SetKeyValue<T>(RegistryHive registryHive, string baseRegistryPath, string subKeyName, T keyValue, bool wow6432 = false);
    }
}
