/*
 * Builds the HTML or plain link block that is inserted into an Outlook message for a set of shared
 * documents. It reads the message's body format and the user's reply or compose font, removes
 * duplicate links, and passes these to GenerateLinkBlock. A history log entry is written in the
 * background alongside. The user is warned when the block could not hold every link.
 */
namespace ZentaNor.Client.Common.Helpers
{
    using Contracts.Interfaces;
    using Contracts.Models;
    using ZentaNor.Rest.Contracts.Models;
    using Properties;
    using Rest.Contracts.Models.V2;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Windows;

    using Microsoft.Office.Interop.Outlook;

    public partial class EmailLinksPlacer : IEmailLinksPlacer
    {
        public string BuildEmailLink(MailItem mailItem, dynamic mailEditor, string hostName,
            List<DocumentLinkInfo> documentLinks, INdFileExplorerAdapter adapter, string text = null,
            bool allowDownloadForSecuredLinks = false, DateTime? expirationDate = null)
        {
            InitializeLinkTemplates();
            // The history log is written on a background scheduler and not awaited, so building
            // the link block does not wait for it.
            Observable.Start(() =>
            {
                WriteHistoryEmailLinkLogAction(documentLinks, adapter);
            });

            // These are the defaults kept when there is no editor.
            string fontName = "Times New Roman";
            int fontSize = 12;

            OlBodyFormat bodyFormat = OlBodyFormat.olFormatUnspecified;

            try
            {
                bodyFormat = mailItem.BodyFormat;
                if (mailEditor != null)
                {
                    // A non-empty conversation index marks a reply or forward, so the reply
                    // style's font is used; otherwise the compose style's font is used.
                    if (!string.IsNullOrEmpty(mailItem.ConversationIndex))
                    {
                        fontName = (string)mailEditor.Application.EmailOptions.ReplyStyle.Font.Name;
                        fontSize = (int)mailEditor.Application.EmailOptions.ReplyStyle.Font.Size;
                    }
                    else
                    {
                        fontName = (string)mailEditor.Application.EmailOptions.ComposeStyle.Font.Name;
                        fontSize = (int)mailEditor.Application.EmailOptions.ComposeStyle.Font.Size;
                    }
                }
            }
            catch (System.Exception exception)
            {
                // The build continues with whatever format and font were read before the failure.
                exceptionLogger.Log(exception, true);
            }

            if (this.documentLinksComparer == null)
            {
                this.documentLinksComparer = new DocumentLinksComparer();
            }

            // Links the comparer treats as equal are dropped, keeping the first occurrence.
            var links = documentLinks.Distinct(this.documentLinksComparer).ToList();

            bool allItemsIncluded;
            // Branding stays on unless some repository removes it, and it also stays on when there
            // is no membership result.
            var linkBlock = GenerateLinkBlock(hostName, links,
                bodyFormat, fontName, fontSize,
                adapter.GetMembership()?.ToResult()?.Repositories.All(i => !i.RemoveNDBrandingFromEmails) ?? true,
                text, allowDownloadForSecuredLinks, expirationDate, out allItemsIncluded);

            // The partial block is still returned after the warning.
            if (!allItemsIncluded)
            {
                messageProvider.ShowMessageBox(Resources.NotAllItemsInLink, Resources.WarningTitle,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.None);
            }

            return linkBlock;
        }
    }
}
