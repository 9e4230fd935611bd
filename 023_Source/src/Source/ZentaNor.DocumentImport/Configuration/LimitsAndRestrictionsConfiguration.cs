/*
 * Size, subfolder-count and file-type limits for an import, bound from the Limits section.
 */
using System.Collections.Generic;

namespace ZentaNor.DocumentImport.Configuration
{
    [ConfigurationSectionName("Limits")]
    internal class LimitsAndRestrictionsConfiguration : ConfigurationBase
    {
        /// <summary>
        /// Every instance that falls back to the defaults shares this one list object, so an edit
        /// made through one instance is seen by all of them.
        /// </summary>
        private static readonly List<string> defaultInvalidExtensions = new List<string>
        {
            ".exe", ".com", ".bat", ".js", ".vbs", ".pif", ".cmd", ".dll", ".ocx", ".pwl", ".msi"
        };

        public int MaxSubfoldersNumber { get; set; } = 500;

        public long MaxFileSize { get; set; } = 53687091200L; // 50 GB

        public long MaxFileSizeForV1Upload { get; set; } = 2147483648; // 2 GB

        public bool AllowEmptyFolders { get; set; }

        public bool AllowImportToClosedAttributes { get; set; }

        public List<string> InvalidExtensions { get; set; }

        public override void SetDefaultValuesIfNeeded()
        {
            // Only a missing list gets the defaults. An explicitly empty list from configuration
            // is kept as it is.
            if (InvalidExtensions == null)
            {
                InvalidExtensions = defaultInvalidExtensions;
            }
        }
    }
}
