/*
 * Wraps Windows registry access by RegistryHive and path. It covers creating subkeys, reading and
 * writing values, listing subkey and value names, existence and update checks, and removing values
 * or whole subtrees. Every member takes an optional wow6432 flag that defaults to false.
 */
using Microsoft.Win32;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    /// <summary>
    /// Provides access to Windows registry methods (helper methods)
    /// </summary>
    public interface IRegistryAdapter
    {
        bool CreateSubKey(RegistryHive registryHive, string baseRegistryPath, string subKeyName, bool wow6432 = false);
        /// <summary>
        /// Takes one full subKeyPath rather than a base path plus a subkey name as CreateSubKey
        /// does.
        /// </summary>
        bool CreateSubKeyIfNotExists(RegistryHive registryHive, string subKeyPath, bool wow6432 = false);
        void CreateSubKey<T>(RegistryHive registryHive, string baseRegistryPath, string subKeyName, T keyValue, bool wow6432 = false);
        void RemoveValue(RegistryHive registryHive, string registryPath, string valueName, bool wow6432 = false);
        bool CanUpdateKey(RegistryHive registryHive, string registryPath, bool wow6432 = false);
        string GetValue(RegistryHive registryHive, string baseRegistryPath, string keyName, bool wow6432 = false);
        string GetDefaultValue(RegistryHive registryHive, string baseRegistryPath, bool wow6432 = false);
        /// <summary>
        /// The result type T is chosen by the caller, unlike the string overload; getDefault
        /// defaults to false.
        /// </summary>
        T GetValue<T>(RegistryHive registryHive, string baseRegistryPath, string keyName, bool wow6432 = false, bool getDefault = false);
        string[] GetSubKeyNames(RegistryHive registryHive, string baseRegistryPath, bool wow6432 = false);
        string[] GetValueNames(RegistryHive registryHive, string baseRegistryPath, bool wow6432 = false);
        bool KeyExists(RegistryHive registryHive, string baseRegistryPath, bool wow6432 = false);
        /// <summary>
        /// createValueIfNotExists and createKeyIfNotExists are both false unless the caller passes
        /// them.
        /// </summary>
        void SetKeyValue<T>(RegistryHive registryHive, string baseRegistryPath, string subKeyName, T keyValue, bool wow6432 = false, bool createValueIfNotExists = false, bool createKeyIfNotExists = false);
        void RemoveSubKeyTree(RegistryHive registryHive, string registryPath, string keyToDelete, bool wow6432 = false);
    }
}
