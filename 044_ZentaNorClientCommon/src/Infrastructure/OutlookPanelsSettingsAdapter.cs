/*
 * Reads the ShowOutlookPanels flag, trying LocalMachine before CurrentUser, and returns null when
 * it is absent or does not parse as a boolean.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
   public class OutlookPanelsSettingsAdapter : IOutlookPanelsSettingsAdapter
   {
      private const string BaseRegistryPath = @"Software\ZentaNor\ndMail";
      private const string ShowOutlookPanelsName = "ShowOutlookPanels";
      private readonly IRegistryAdapter registryAdapter;
      private readonly IExceptionLogger exceptionLogger;

      public OutlookPanelsSettingsAdapter(IRegistryAdapter registryAdapter, IExceptionLogger exceptionLogger)
      {
         this.registryAdapter = registryAdapter;
         this.exceptionLogger = exceptionLogger;
      }

      public bool? GetShowOutlookPanels()
      {
         var attribute = CheckIfSettingExistsAndValid(RegistryHive.LocalMachine);
         // CurrentUser is tried only when the name is absent in LocalMachine; a present but
         // invalid LocalMachine value still yields null.
         if (!attribute.KeyExists)
         {
            attribute = CheckIfSettingExistsAndValid(RegistryHive.CurrentUser);
         }

         return attribute.Value;
      }

      private ReadRegistrySettingResult<bool?> CheckIfSettingExistsAndValid(RegistryHive registryHive)
      {
         var result = new ReadRegistrySettingResult<bool?> { Value = null };
         try
         {
            // The value name is matched case-insensitively before being read.
            if (registryAdapter.GetValueNames(registryHive, BaseRegistryPath, false)
               .Any(name => name.Equals(ShowOutlookPanelsName, StringComparison.OrdinalIgnoreCase)))
            {
               result.KeyExists = true;
               var showOutlookPanelsValue = registryAdapter.GetValue(registryHive, BaseRegistryPath, ShowOutlookPanelsName, false);
               if (bool.TryParse(showOutlookPanelsValue, out var panelsChecker))
               {
                  result.ValueIsValid = true;
                  result.Value = panelsChecker;
               }
            }
         }
         catch (Exception ex)
         {
            // If reading the names fails, KeyExists stays false, so the caller falls back to
            // CurrentUser.
            exceptionLogger.Log(ex, true);
         }
         return result;
      }
   }
}
