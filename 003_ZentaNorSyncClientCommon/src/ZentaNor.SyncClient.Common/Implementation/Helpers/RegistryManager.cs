/*
 * Reads, writes and deletes registry values by joining a root name and a subkey into a full key
 * path. Create, exists and get use the path-based Registry methods. Delete accepts only the
 * current-user and local-machine root names and throws NotSupportedException for any other.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace ZentaNor.SyncClient.Common.Helpers
{
	public static class RegistryManager
	{
		private const string CurrentUserRoot = "HKEY_CURRENT_USER";
		private const string LocalMachineRoot = "HKEY_LOCAL_MACHINE";

		public static void CreateRegistryKey(string root, string subkey, string valueName, object value)
		{
			// Path.Combine joins with a backslash, matching registry syntax: HKEY_CURRENT_USER
			// plus Software\X gives HKEY_CURRENT_USER\Software\X.
			var keyPath = Path.Combine(root, subkey);
			Registry.SetValue(keyPath, valueName, value);
		}

		public static bool IsRegistryKeyExists(string root, string subkey, string valueName)
		{
			var result = GetRegistryKeyValue(root, subkey, valueName);
			// With null as the default, a missing key and a missing value both read as null and
			// therefore give false.
			return result != null;
		}

		public static object GetRegistryKeyValue(string root, string subkey, string valueName)
		{
			var keyPath = Path.Combine(root, subkey);
			return Registry.GetValue(keyPath, valueName, null);
		}

		// subkey name in case of Environment registry entry: "Environment\\ZentaNor"
		public static void DeleteRegistryKey(string root, string subkey, bool throwOnMissingSubKey)
		{
			switch (root)
			{
				case CurrentUserRoot:
					// Removes the subkey together with every key beneath it.
					Registry.CurrentUser?.DeleteSubKeyTree(subkey, throwOnMissingSubKey);
					break;
				case LocalMachineRoot:
					Registry.LocalMachine?.DeleteSubKeyTree(subkey, throwOnMissingSubKey);
					break;
				default:
					throw new NotSupportedException($"{typeof(RegistryManager).FullName}.{nameof(DeleteRegistryKey)} method does not support registry root - {root}");
			}
		}
	}
}
