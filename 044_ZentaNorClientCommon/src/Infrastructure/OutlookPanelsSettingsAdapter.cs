using System;
using System.Linq;
using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
   public class OutlookPanelsSettingsAdapter : IOutlookPanelsSettingsAdapter
   {
      private const string BaseRegistyPath = @"Software\ZentaNor\ndMail";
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
            if (registryAdapter.GetValueNames(registryHive, BaseRegistyPath, false)
               .Any(name => name.Equals(ShowOutlookPanelsName, StringComparison.OrdinalIgnoreCase)))
            {
               result.KeyExists = true;
               var sttribute = registryAdapter.GetValue(registryHive, BaseRegistyPath, ShowOutlookPanelsName, false);
               if (bool.TryParse(sttribute, out var panelsChecker))
               {
                  result.ValueIsValid = true;
                  result.Value = panelsChecker;
               }
            }
         }
         catch (Exception ex)
         {
            exceptionLogger.Log(ex, true);
         }
         return result;
      }
   }
}
