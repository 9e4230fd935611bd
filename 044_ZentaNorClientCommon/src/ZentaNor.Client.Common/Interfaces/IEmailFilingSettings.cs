/*
 * Settings contract for email filing flags: prompting to file emails, showing emails, retaining
 * profile attributes and deleting emails from Outlook.
 */
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IEmailFilingSettings : IBaseSettings
    {
        bool PromptFileEmails { get; set; }

        bool ShowEmailsInAC { get; set; }

        RetainProfileAttributeMode RetainProfileAttributesSetting { get; set; }
        bool DeleteEmailsFromOutlook { get; set; }
    }
}
