/*
 * Extends the base settings with email filing options: prompting, deletion, duplicates, EML and
 * MHT output, and filing decrypted S/MIME mail.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IEmailFilingSettings : IBaseSettings
{
    bool PromptFileEmails { get; set; }
    bool ShowEmailsInAC { get; set; }
    RetainProfileAttributeMode RetainProfileAttributesSetting { get; set; }
    bool DeleteEmailsFromOutlook { get; set; }
    bool AddEmailsToRecents { get; set; }
    bool AllowDuplicatesFiling { get; set; }
    /// <summary>
    /// This is the only integer setting, and the interface puts no range on it.
    /// </summary>
    int EmailUploadLimit { get; set; }
    bool DeDupeEML { get; set; }
    bool UnicodeInEML { get; set; }
    bool ConvertToMht { get; set; }

    bool FileSMIMEDecrypted { get; set; }
}
