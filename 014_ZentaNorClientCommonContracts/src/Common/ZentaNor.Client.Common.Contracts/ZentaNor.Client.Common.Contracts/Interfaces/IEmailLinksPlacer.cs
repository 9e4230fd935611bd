using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

/// <summary>
/// Both insert methods take the Outlook MailItem and a separate editor object, so callers supply
/// both.
/// </summary>
public interface IEmailLinksPlacer
{
    /// <summary>
    /// Build shared by path link email content if items count more then use links
    /// </summary>
    /// <returns>Shared by path link email content</returns>
    string BuildEmailLink(MailItem mailItem,object mailEditor, 
        string hostName, List<DocumentLinkInfo> documentLinks, 
        INdFileExplorerAdapter adapter,
        string text = null, bool allowDownloadForSecuredLinks = false, DateTime? expirationDate = null);

    void InsertLinkToEmail(MailItem mailItem, object mailEditor, string link);
    void InsertLinkToBeginningOfEmail(MailItem mailItem, object mailEditor, string link);
}
