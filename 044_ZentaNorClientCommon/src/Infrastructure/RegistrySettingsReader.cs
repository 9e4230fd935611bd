/*
 * Reads settings under one path, trying LocalMachine first and using CurrentUser only when
 * LocalMachine gives nothing. String reads swallow all errors, and boolean and integer reads fall
 * back to a caller-supplied default.
 */
using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
   public class RegistrySettingsReader : IRegistrySettingsReader
   {
      private const string RenvidexSettingsRegistryPath = @"Software\VelveDex\ZentaNor";
      private readonly IRegistryAdapter registryAdapter;

      public RegistrySettingsReader(IRegistryAdapter registryAdapter)
      {
         this.registryAdapter = registryAdapter;
      }

      public string ReadStringValue(string keyName)
      {
         var returnedValue = string.Empty;
         try
         {
            // CurrentUser is read only when LocalMachine returns null; if both do, null is
            // returned rather than the empty string.
            returnedValue = registryAdapter.GetValue(
                               RegistryHive.LocalMachine,
                               RenvidexSettingsRegistryPath,
                               keyName,
                               false) ??
                            registryAdapter.GetValue(
                               RegistryHive.CurrentUser,
                               RenvidexSettingsRegistryPath,
                               keyName,
                               false);
         }
         catch
         {
         }

         // Any exception leaves the initial empty string as the result.
         return returnedValue;
      }

      public bool ReadBooleanValue(string keyName, bool defaultValue)
      {
         var returnedValue = defaultValue;
         var value = ReadStringValue(keyName);
         // TryParse writes false into returnedValue on failure, so the default is returned
         // explicitly below instead.
         if (!string.IsNullOrEmpty(value)
            && bool.TryParse(value, out returnedValue))
         {
            return returnedValue;
         }

         return defaultValue;
      }

      public int ReadIntValue(string keyName, int defaultValue = 0)
      {
         // Unlike ReadStringValue, nothing here catches exceptions from the registry adapter.
         var returnedValue = registryAdapter.GetValue<int?>(
            RegistryHive.LocalMachine,
            RenvidexSettingsRegistryPath,
            keyName,
            false,
            false);
         if (returnedValue.HasValue)
         {
            return returnedValue.GetValueOrDefault();
         }

         // Example: no value in either hive with defaultValue 7 returns 7.
         return registryAdapter.GetValue<int?>(
                                  RegistryHive.CurrentUser,
                                  RenvidexSettingsRegistryPath,
                                  keyName,
                                  false,
                                  false)
                               .GetValueOrDefault(defaultValue);
      }
   }
}
