/*
 * Exposes the CloseWordDocumentOnConvert flag backed by the registry, preferring the LocalMachine
 * value over the CurrentUser one.
 */
using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
   public class SaveAsSettingsAdapter : ISaveAsSettingsAdapter
   {
      private const string BaseRegistryPath = @"Software\VelveDex\ZentaNor";
      private const string ValueName = "CloseWordDocumentOnConvert";
      private const bool DefaultValue = false;
      private readonly IRegistryAdapter registryAdapter;

      public SaveAsSettingsAdapter(IRegistryAdapter registryAdapter)
      {
         this.registryAdapter = registryAdapter;
      }

      public bool CloseWordDocumentOnConvert
      {
         get
         {
            // A missing value in both hives or text that does not parse gives false.
            if (!bool.TryParse(registryAdapter.GetValue(RegistryHive.LocalMachine, BaseRegistryPath, ValueName, false) ??
                               registryAdapter.GetValue(RegistryHive.CurrentUser, BaseRegistryPath, ValueName, false),
                               out var returnedValue))
            {
               returnedValue = DefaultValue;
            }

            return returnedValue;
         }

         set
         {
            // A write goes to CurrentUser only when LocalMachine has no value; otherwise it is
            // skipped, since reads would return the LocalMachine value anyway.
            if (registryAdapter.GetValue(RegistryHive.LocalMachine, BaseRegistryPath, ValueName, false) == null)
            {
               // bool.ToString writes "True" or "False", which the getter's TryParse reads back.
               registryAdapter.CreateSubKey(RegistryHive.CurrentUser, BaseRegistryPath, ValueName, value.ToString(), false);
            }
         }
      }
   }
}
