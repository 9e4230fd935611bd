/*
 * Builds the component's settings from an optional appsettings.json in the current working
 * directory and returns one object per section. Each section type is looked up by the name in its
 * ConfigurationSectionName attribute. It is then bound, or created empty when absent, and given
 * its defaults. Two limit flags come from the host's configuration instead of the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Configuration;
using ZentaNor.DocumentImport.Contracts.Interfaces;

namespace ZentaNor.DocumentImport.Configuration
{
    internal static class ConfigurationReader
    {
        internal static IEnumerable<ConfigurationBase> Load(IDocumentImportConfiguration externalConfiguration)
        {
            // The file is optional. Without it, every section falls back to its property
            // initializers.
            var config = new ConfigurationBuilder()
                .SetBasePath(System.IO.Directory.GetCurrentDirectory())
                .AddJsonFile("appsettings.json", true)
                .Build();

            var limitsConfiguration = config.GetConfigurationSection<LimitsAndRestrictionsConfiguration>();

            // These two flags always come from the host. Any value for them in the file is
            // overwritten.
            limitsConfiguration.AllowEmptyFolders = externalConfiguration.AllowEmptyFolders;
            limitsConfiguration.AllowImportToClosedAttributes = externalConfiguration.AllowImportToClosedAttributes;

            var jobsConfiguration = config.GetConfigurationSection<JobsConfiguration>();

            // The purge settings appear twice: nested in the jobs section and as their own entry.
            // Both are the same instance, bound from the Jobs:PurgeDocuments key rather than from
            // a top-level section.
            return new List<ConfigurationBase>
            {
                config.GetConfigurationSection<SchedulerConfiguration>(),
                config.GetConfigurationSection<ContentHashConfiguration>(),
                config.GetConfigurationSection<ReportingConfiguration>(),
                config.GetConfigurationSection<SplunkLogsConfiguration>(),
                limitsConfiguration,
                config.GetConfigurationSection<SanitizeNameConfiguration>(),
                config.GetConfigurationSection<RestClientConfiguration>(),
                jobsConfiguration,
                jobsConfiguration.PurgeDocuments
            };
        }

        internal static T GetConfigurationSection<T>(this IConfiguration configuration)
            where T : ConfigurationBase, new()
        {
            // Single throws when the type has no section name attribute, so every section class
            // needs exactly one.
            var sectionName = typeof(T).GetCustomAttributes(typeof(ConfigurationSectionNameAttribute), false)
                                       .OfType<ConfigurationSectionNameAttribute>().Single().Name;

            var configurationSection = configuration.GetSection(sectionName);
            var result = configurationSection.Get<T>();

            // Get returns null for an absent section. A new instance keeps the property
            // initializers as defaults.
            if (result == null)
            {
                result = Activator.CreateInstance<T>();
            }

            // Runs after both binding and the fallback, so list defaults are applied either way.
            result.SetDefaultValuesIfNeeded();

            return result;
        }
    }
}
