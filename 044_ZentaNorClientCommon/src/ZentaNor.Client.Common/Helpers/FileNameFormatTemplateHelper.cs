/*
 * Chooses composite format strings for application titles and file names, depending on whether the
 * configured document ID goes before or after the description.
 */
using System;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Helpers
{
    public class FileNameFormatTemplateHelper
    {
        private readonly IFileNameFormatingSettings fileNameFormatingSettings;

        public FileNameFormatTemplateHelper(IFileNameFormatingSettings fileNameFormatingSettings)
        {
            this.fileNameFormatingSettings = fileNameFormatingSettings;
        }

        /// <summary>
        /// Both cases use the same arguments, and only {0} moves. With "A", "B" and "3",
        /// BeforeDescription gives "A B v.3" and AfterDescription gives "B v.3 A". Any other
        /// setting throws.
        /// </summary>
        public string GetApplicationTitleTemplate()
        {
            switch (fileNameFormatingSettings.DocIDLocation)
            {
                case DocIDLocation.BeforeDescription:
                    return "{0} {1} v.{2}";
                case DocIDLocation.AfterDescription:
                    return "{1} v.{2} {0}";
                default:
                    throw new NotSupportedException(
                        $"Unexpected value ${fileNameFormatingSettings.DocIDLocation}.");
            }
        }

        /// <summary>
        /// Here {0}{1} move together from the front to just before the extension placeholder {4}.
        /// Any other setting throws NotSupportedException.
        /// </summary>
        public string GetFileNameTemplate()
        {
            switch (fileNameFormatingSettings.DocIDLocation)
            {
                case DocIDLocation.BeforeDescription:
                    return "{0}{1} {2} v.{3}.{4}";
                case DocIDLocation.AfterDescription:
                    return "{2} v.{3} {0}{1}.{4}";
                default:
                    throw new NotSupportedException(
                        $"Unexpected value ${fileNameFormatingSettings.DocIDLocation}.");
            }
        }
    }
}
