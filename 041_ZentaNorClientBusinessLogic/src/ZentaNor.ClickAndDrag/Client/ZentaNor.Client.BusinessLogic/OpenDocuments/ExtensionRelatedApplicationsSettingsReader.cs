/*
 * Reads extension-to-process pairs from the registry. Under the base key, each subkey name is an
 * extension and each value name inside it is a process name. The LocalMachine hive is read if the
 * base key exists there; only otherwise is CurrentUser read. If neither key exists, or any read
 * throws, the result is an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using Microsoft.Win32;

namespace ZentaNor.Client.BusinessLogic.OpenDocuments
{
    public class ExtensionRelatedApplicationsSettingsReader : IExtensionRelatedApplicationsSettingsReader
    {
        private const string RegistryExtensionRelatedApplicationsPath =
            @"SOFTWARE\VelveDex\ZentaNor\ExtensionRelatedApplications";

        /// <summary>
        /// Joins the base path and an extension subkey with a backslash, e.g. base + "\pdf".
        /// </summary>
        private const string RegistryPathFormat = "{0}\\{1}";

        private readonly IRegistryAdapter registryAdapter;
        private readonly IExceptionLogger exceptionLogger;

        public ExtensionRelatedApplicationsSettingsReader(IRegistryAdapter registryAdapter,
            IExceptionLogger exceptionLogger)
        {
            this.registryAdapter = registryAdapter;
            this.exceptionLogger = exceptionLogger;
        }

        public List<ExtensionToProcessRelation> GetExtensionRelatedApplicationsSettings()
        {
            try
            {
                // Only one hive is ever read: if the LocalMachine key exists, CurrentUser is
                // ignored, even when the LocalMachine key has no subkeys.
                if (IsInitialRegKeysExist(RegistryHive.LocalMachine))
                {
                    return ReadExtensionRelatedApplicationsSettings(RegistryHive.LocalMachine);
                }

                if (IsInitialRegKeysExist(RegistryHive.CurrentUser))
                {
                    return ReadExtensionRelatedApplicationsSettings(RegistryHive.CurrentUser);
                }
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
            }

            return new List<ExtensionToProcessRelation>();
        }

        /// <summary>
        /// Example: subkey "pdf" with value names "ProcA" and "ProcB" yields (pdf, ProcA) and (pdf,
        /// ProcB). A subkey whose value-name lookup returns null or nothing contributes no entries.
        /// </summary>
        private List<ExtensionToProcessRelation> ReadExtensionRelatedApplicationsSettings(RegistryHive registryHive)
        {
            var result = new List<ExtensionToProcessRelation>();
            var extensions = registryAdapter.GetSubKeyNames(registryHive,
                RegistryExtensionRelatedApplicationsPath, false);

            foreach (var extension in extensions)
            {
                var processes = registryAdapter
                    .GetValueNames(registryHive, string.Format(RegistryPathFormat,
                        RegistryExtensionRelatedApplicationsPath, extension), false)?.ToList();

                processes?.ForEach(processName => { result.Add(new ExtensionToProcessRelation(extension, processName)); });
            }

            return result;
        }

        private bool IsInitialRegKeysExist(RegistryHive hive)
        {
            return registryAdapter.KeyExists(hive, RegistryExtensionRelatedApplicationsPath, false);
        }
    }
}
