/*
 * Checks file paths against a fixed list of executable and desktop-client extensions, and reads
 * the current user name, trying a login when none is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.NdClick.Contracts.Interfaces;

namespace ZentaNor.NdClickServer.Infrastructure.Implementations
{
    public class HelperFunctions : IHelperFunctions
    {
        private IHostSettings hostSettings;
        private INdClickFunctionality ndClickFunctionality;
        private INdClickLogger logger;

        /// <summary>
        /// Each entry is matched as a suffix of the whole path, including its dot.
        /// </summary>
        private List<string> extensionsList = new List<string>
            {
                // executable extensions
                ".cmd",
                ".dll",
                ".ocx",
                ".pwl",
                ".exe",
                ".com",
                ".bat",
                ".pif",
                ".vbs",
                ".js",
                ".pwl",
                ".cpl",
                ".csh",
                ".msi",
                ".reg",
                ".jar",

                // Desktop client extensions
                ".ndkbb",
                ".ndthr",
                ".ndcal",
                ".nddis",
                ".ndfld",
                ".ndflt",
                ".ndnod",
                ".ndsq",
                ".ndws"
            };
        public HelperFunctions(IHostSettings hostSettings, INdClickFunctionality ndClickFunctionality, INdClickLogger logger)
        {
            this.hostSettings = hostSettings;
            this.ndClickFunctionality = ndClickFunctionality;
            this.logger = logger;
        }

        public bool EndsInProhibitedExtension(string filePath)
        {
            // Case is ignored, so "SETUP.EXE" matches ".exe"; a name is blocked only when it ends
            // with an entry.
            return extensionsList.Any(suffix => filePath.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
        }

        public string GetUserName()
        {
            try
            {
                string user = hostSettings.GetUser();
                // Only a blank name triggers a login attempt. The name is read again only if
                // TryLogin reports success; otherwise the blank value is returned.
                if (string.IsNullOrWhiteSpace(user))
                {
                    if (ndClickFunctionality.TryLogin())
                    {
                        user = hostSettings.GetUser();
                    }
                }
                return user;
            }

            catch (Exception ex)
            {
                // Any error from the settings or the login attempt is logged and turned into an
                // empty string.
                logger.Error(ex, "ndClick GetUserName from storage error");
                return string.Empty;
            }
        }

        public List<string> GetExtensions()
        {
            // Returns the list itself, so a caller that changes it changes what
            // EndsInProhibitedExtension checks.
            return this.extensionsList;
        }
    }
}
