/*
 * Wraps Windows registry reads and writes so that a missing key gives null, false, an empty array
 * or no action instead of an exception. The public methods open keys through OpenKey or
 * RegistryKey.OpenBaseKey with the view from GetView, then dispose every key they open before
 * returning. GetValue<T> and GetDefaultValue build on GetValue, and CreateSubKey<T> is SetKeyValue
 * with both create flags on.
 */
using System;
using System.ComponentModel;
using System.Security;
using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// Windows registry access for the client (the 64-bit view, or the 32-bit one when <c>wow6432</c> is set).
    /// </summary>
    public class RegistryAdapter : IRegistryAdapter
    {
        /// <summary>
        /// The parent key at baseRegistryPath must already exist, since it is only opened; if it is
        /// missing, nothing is created and the answer is false. An existing subkey also counts as
        /// success.
        /// </summary>
        public bool CreateSubKey(RegistryHive registryHive, string baseRegistryPath, string subKeyName, bool wow6432 = false)
        {
            using (var key = OpenKey(registryHive, baseRegistryPath, true, wow6432))
            using (var subKey = key?.CreateSubKey(subKeyName))
            {
                return subKey != null;
            }
        }

        /// <summary>
        /// Unlike CreateSubKey, this starts at the hive root, so every missing key along subKeyPath
        /// is created; a path that already exists still answers true.
        /// </summary>
        public bool CreateSubKeyIfNotExists(RegistryHive registryHive, string subKeyPath, bool wow6432 = false)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(registryHive, GetView(wow6432)))
            using (var key = baseKey.CreateSubKey(subKeyPath))
            {
                return key != null;
            }
        }

        /// <summary>
        /// Despite its name, this writes a value named subKeyName under baseRegistryPath, creating
        /// both the key path and the value if they are absent.
        /// </summary>
        public void CreateSubKey<T>(RegistryHive registryHive, string baseRegistryPath, string subKeyName, T keyValue, bool wow6432 = false)
        {
            SetKeyValue(registryHive, baseRegistryPath, subKeyName, keyValue, wow6432, true, true);
        }

        public void RemoveValue(RegistryHive registryHive, string registryPath, string valueName, bool wow6432 = false)
        {
            using (var key = OpenKey(registryHive, registryPath, true, wow6432))
            {
                // A missing key is skipped through the null check, and a missing value is skipped
                // because of the false argument.
                key?.DeleteValue(valueName, false);
            }
        }

        /// <summary>
        /// Answers false when the key is missing or writing is denied; any other exception reaches
        /// the caller.
        /// </summary>
        public bool CanUpdateKey(RegistryHive registryHive, string registryPath, bool wow6432 = false)
        {
            try
            {
                using (var key = OpenKey(registryHive, registryPath, true, wow6432))
                {
                    return key != null;
                }
            }
            catch (Exception e) when (e is SecurityException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// An empty keyName reads the key's default (unnamed) value; any stored value comes back
        /// through ToString, so a DWORD of 42 reads as "42".
        /// </summary>
        public string GetValue(RegistryHive registryHive, string baseRegistryPath, string keyName, bool wow6432 = false)
        {
            using (var key = OpenKey(registryHive, baseRegistryPath, false, wow6432))
            {
                return key?.GetValue(keyName)?.ToString();
            }
        }

        public string GetDefaultValue(RegistryHive registryHive, string baseRegistryPath, bool wow6432 = false)
        {
            return GetValue(registryHive, baseRegistryPath, string.Empty, wow6432);
        }

        public T GetValue<T>(RegistryHive registryHive, string baseRegistryPath, string keyName, bool wow6432 = false, bool getDefault = false)
        {
            var value = getDefault ? GetDefaultValue(registryHive, baseRegistryPath, wow6432) : GetValue(registryHive, baseRegistryPath, keyName, wow6432);
            // The string is parsed with the invariant culture, so for T = int a stored "42" gives
            // 42 and a missing value gives 0.
            return value == null ? default(T) : (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
        }

        public string[] GetSubKeyNames(RegistryHive registryHive, string baseRegistryPath, bool wow6432 = false)
        {
            using (var key = OpenKey(registryHive, baseRegistryPath, false, wow6432))
            {
                // A missing key gives an empty array, never null.
                return key?.GetSubKeyNames() ?? new string[0];
            }
        }

        public string[] GetValueNames(RegistryHive registryHive, string baseRegistryPath, bool wow6432 = false)
        {
            using (var key = OpenKey(registryHive, baseRegistryPath, false, wow6432))
            {
                return key?.GetValueNames() ?? new string[0];
            }
        }

        public bool KeyExists(RegistryHive registryHive, string baseRegistryPath, bool wow6432 = false)
        {
            using (var key = OpenKey(registryHive, baseRegistryPath, false, wow6432))
            {
                return key != null;
            }
        }

        public void SetKeyValue<T>(RegistryHive registryHive, string baseRegistryPath, string subKeyName, T keyValue, bool wow6432 = false,
            bool createValueIfNotExists = false, bool createKeyIfNotExists = false)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(registryHive, GetView(wow6432)))
            using (var key = createKeyIfNotExists ? baseKey.CreateSubKey(baseRegistryPath) : baseKey.OpenSubKey(baseRegistryPath, true))
            {
                // By default only an existing value is overwritten; createValueIfNotExists allows
                // a new one to be added. A missing key is skipped unless createKeyIfNotExists made
                // it.
                if (key != null && (createValueIfNotExists || key.GetValue(subKeyName) != null))
                {
                    key.SetValue(subKeyName, keyValue);
                }
            }
        }

        public void RemoveSubKeyTree(RegistryHive registryHive, string registryPath, string keyToDelete, bool wow6432 = false)
        {
            using (var key = OpenKey(registryHive, registryPath, true, wow6432))
            {
                // The false argument makes a missing subkey a no-op.
                key?.DeleteSubKeyTree(keyToDelete, false);
            }
        }

        /// <summary>
        /// The returned subkey belongs to the caller, which disposes it; OpenSubKey gives null for
        /// a missing path.
        /// </summary>
        private static RegistryKey OpenKey(RegistryHive registryHive, string path, bool writable, bool wow6432)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(registryHive, GetView(wow6432)))
            {
                return baseKey.OpenSubKey(path, writable);
            }
        }

        private static RegistryView GetView(bool wow6432)
        {
            // On 32-bit Windows the 64-bit view falls back to the 32-bit registry.
            return wow6432 ? RegistryView.Registry32 : RegistryView.Registry64;
        }
    }
}
