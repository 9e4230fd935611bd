/*
 * Inserts a link at the cursor of an Outlook mail editor, routing HTML mails to
 * InsertLinkToHtmlBody and typing plain text otherwise, while collecting fetched COM objects for
 * release.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Helpers
{
    public partial class EmailLinksPlacer : IEmailLinksPlacer
    {
        public void InsertLinkToEmail(MailItem mailItem, dynamic mailEditor, string link)
        {
            InitializeLinkTemplates();
            // Filled as objects are fetched, so the finally block releases them even after the
            // early return or an exception.
            var comObjects = new List<object>();
            try
            {
                // A null editor leaves selection null, so nothing is inserted.
                var comObject = mailEditor?.Windows(1);
                comObjects.Add(comObject);
                var selection = comObject?.Selection;
                comObjects.Add(selection);

                if (selection != null && mailItem?.BodyFormat == OlBodyFormat.olFormatHTML)
                {
                    var document = selection.Document();
                    comObjects.Add(document);

                    InsertLinkToHtmlBody(mailItem, selection, document, link, comObjects);
                    return;
                }

                if (selection != null)
                {
                    selection.TypeText(link);
                }
            }
            finally
            {
                marshalWrapper.ReleaseComObjects(comObjects, true);
            }
        }
    }
}
