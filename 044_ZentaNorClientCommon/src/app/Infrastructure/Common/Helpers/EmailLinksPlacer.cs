/*
 * Inserts a link into an Outlook mail: for HTML mail it is spliced into the HTML body just after a
 * start marker, and otherwise it is typed at the editor selection.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Helpers
{
    public partial class EmailLinksPlacer : IEmailLinksPlacer
    {
        #region Insertion of link into email

        public void InsertLinkToBeginningOfEmail(MailItem mailItem, dynamic mailEditor, string link)
        {
            InitializeLinkTemplates();

            // Gathers each fetched COM object so that the finally block releases them even if a
            // call throws.
            var comObjects = new List<object>();
            try
            {
                var activeWindow = mailEditor?.Windows(1);
                comObjects.Add(activeWindow);
                dynamic selection = activeWindow?.Selection;
                comObjects.Add(selection);

                if (selection != null && mailItem?.BodyFormat == OlBodyFormat.olFormatHTML)
                {
                    // Points just past the marker, so a 6-character marker found at 100 gives 106.
                    int index = mailItem.HTMLBody.IndexOf(HtmlBodyStartCharacters) + HtmlBodyStartCharacters.Length;
                    mailItem.HTMLBody = mailItem.HTMLBody.Insert(index, link);
                    selection.Move(WdStory, 1);
                }
                else if (selection != null)
                {
                    // Non-HTML mail takes the link at the cursor instead.
                    selection.TypeText(link);
                }
            }
            catch (System.Exception exception)
            {
                // Failures are logged, not rethrown.
                this.exceptionLogger.Log(exception, true);
            }
            finally
            {
                marshalWrapper.ReleaseComObjects(comObjects);
            }
        }

        #endregion
    }
}
