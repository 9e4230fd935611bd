/*
 * Inserts link markup into an Outlook mail that is being edited in Word. It adds three paragraphs
 * at the selection and writes a unique GUID placeholder into the second and third. It clears their
 * formatting, then swaps the HTML paragraph holding the first GUID for the link through a regex
 * over HTMLBody. Afterwards it finds and deletes the second GUID, clears undo history and restores
 * overtype. Most COM objects it obtains go into the caller's disposal list.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using Microsoft.Office.Interop.Outlook;

namespace ZentaNor.Client.Common.Helpers
{
    public partial class EmailLinksPlacer : IEmailLinksPlacer
    {
        private void InsertLinkToHtmlBody(MailItem mailItem, dynamic selection, dynamic document, string link, List<object> objectsToDispose)
        {
            var paragraphStartTagPattern = "<p\\s?([^>]*)>";
            var spanTagPattern = "<span\\s?([^>]*)>";
            var pEndTagPattern = "<\\/p>";
            var spanEndTagPattern = "<\\/span>";
            var bookmarkPattern = "<o:p><\\/o:p>";
            var bookmarkPlaceholder = "{0}";
            // Matches a whole <p> element whose text is the placeholder and which ends in an empty
            // <o:p></o:p>, with a few span tags around it. Doubled braces survive string.Format as
            // the {0,2} and {0,3} quantifiers, while {0} becomes the escaped GUID.
            var htmlBookmarkPlaceholderPattern = paragraphStartTagPattern + "(" + spanTagPattern + "){{0,2}}" + bookmarkPlaceholder + "(" + spanEndTagPattern + ")?(" + spanTagPattern + ")?" + bookmarkPattern + "(" + spanEndTagPattern + "){{0,3}}" + pEndTagPattern;
            var bookmarkPlaceholderGuid = Guid.NewGuid().ToString("B");
            var linkPlaceholderGuid = Guid.NewGuid().ToString("B");
            var regex = new Regex(string.Format(htmlBookmarkPlaceholderPattern, Regex.Escape(bookmarkPlaceholderGuid)));
            var app = document.Application;
            objectsToDispose.Add(app);
            var options = app.Options;
            objectsToDispose.Add(options);
            dynamic overtype = options.Overtype;
            if (overtype)
            {
                options.Overtype = false;
            }

            // If ReplaceSelection is on, a selection whose Type is neither 0 nor 1 is deleted by
            // backspace; otherwise the selection collapses to its start.
            if (options.ReplaceSelection)
            {
                if (selection.Type != 1 && selection.Type != 0)
                {
                    selection.TypeBackspace();
                }
            }
            else
            {
                selection.Collapse(1);
            }

            // Each Paragraphs.Add is followed by Collapse(0), which moves the cursor to the end so
            // the next paragraph lands after the one just added.
            dynamic firstParagraph = selection.Paragraphs.Add();
            objectsToDispose.Add(firstParagraph);
            selection.Collapse(0);
            dynamic bookmarkParagraph = selection.Paragraphs.Add();
            objectsToDispose.Add(bookmarkParagraph);
            selection.Collapse(0);
            dynamic linkParagraph = selection.Paragraphs.Add();
            objectsToDispose.Add(linkParagraph);
            selection.Collapse(0);

            dynamic bookmarkRange = bookmarkParagraph.Range;
            dynamic bookmarkListFormat = bookmarkRange.ListFormat;
            bookmarkListFormat.RemoveNumbers();
            bookmarkRange.InsertBefore(bookmarkPlaceholderGuid);
            objectsToDispose.Add(bookmarkRange);
            objectsToDispose.Add(bookmarkListFormat);

            dynamic linkRange = linkParagraph.Range;
            dynamic linkListFormat = linkRange.ListFormat;
            linkListFormat.RemoveNumbers();
            linkRange.InsertBefore(linkPlaceholderGuid);
            objectsToDispose.Add(linkRange);
            objectsToDispose.Add(linkListFormat);

            selection.Start = bookmarkParagraph.Range.Start;
            // Ending one character short leaves the link paragraph's final mark out of the
            // selection.
            selection.End = linkParagraph.Range.End - 1;

            try
            {
                int? protectionType = document.ProtectionType as int?;
                if (protectionType.HasValue && protectionType.Value != -1)
                {
                    document.Unprotect();
                }
            }
            catch (System.Exception e)
            {
                // Unprotect failures are only logged, and insertion continues.
                exceptionLogger.Log(e, true, false);
            }

            try
            {
                document.RemoveLockedStyles();
            }
            catch (System.Exception e)
            {
                exceptionLogger.Log(e, true, false);
            }

            // A throw from the formatting calls is retried up to four times, 100 ms apart, so
            // there are at most five attempts. After the last failure the method carries on
            // without formatting.
            int maxRetries = 4, retries = 0;
            bool shouldRetry = false;

            do
            {
                shouldRetry = false;
                try
                {
                    selection.ClearFormatting();
                    var selectionFont = selection.Range.Font;
                    selectionFont.Bold = false;
                    selectionFont.Italic = false;
                }
                catch
                {
                    shouldRetry = retries++ < maxRetries;
                    if (shouldRetry)
                    {
                        Thread.Sleep(100);
                    }
                }
            } while (shouldRetry);

            // The evaluator returns link verbatim, so any '$' in it is not read as a substitution
            // reference. Every matching paragraph is replaced.
            mailItem.HTMLBody = regex.Replace(mailItem.HTMLBody, match => link);

            // Find selects the link GUID, and the first Delete removes it. The second Delete then
            // removes the character after it.
            selection.Find.Execute(linkPlaceholderGuid);
            selection.Delete();
            selection.Delete();

            selection.Collapse(0);

            // Clearing undo stops Word's undo from bringing the placeholders back.
            document.UndoClear();

            options.Overtype = overtype;
        }
    }
}
