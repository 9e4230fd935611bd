/*
 * Builds the block of document links that goes into an Outlook mail body, as HTML or as plain text
 * depending on the mail format. GenerateLinkBlock turns each (identifier, name) pair into a search
 * URL on the given host. For two or more documents it also builds one group URL listing the
 * identifiers, which DismissRedundantIds trims so the URL stays near the length cap. The HTML path
 * puts each document in a table with OPEN and VIEW links, breaks long words in names and adds a
 * styled footer. The plain-text path writes the same links as text lines.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Microsoft.Office.Interop.Outlook;
using System;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
    public static class ZentaNorLinkGenerationHelper
    {
        /// <summary>
        /// Equals Environment.NewLine; it is the line break in plain output and is also appended
        /// after the HTML go-to-list row.
        /// </summary>
        private static readonly string EMPTY_LINE = string.Concat(string.Empty, Environment.NewLine);

        /// <summary>
        /// Cap that DismissRedundantIds uses to decide how many identifiers fit into the group URL.
        /// </summary>
        private const int MAX_URL_LENGTH = 2048;

        /// <summary>
        /// In HTML output, longer names are split on spaces, and words longer than this are broken
        /// into chunks of this many characters.
        /// </summary>
        private static int MAX_WORD_LETTERS = 40;

        private static char SPACE_SYMBOL = ' ';

        /// <summary>
        /// {0} is the host and {1} is one identifier or several joined by DOCUMENT_ID_SEPARATOR;
        /// the template is 78 characters long, or 72 without its two placeholders.
        /// </summary>
        private const string BASE_LINK = "https://{0}/neWeb2/searchRes.aspx?newSearch=E&scope=all&filter=%3D999%28{1}%29";

        /// <summary>
        /// A URL-encoded space, placed between identifiers in the group link.
        /// </summary>
        private const string DOCUMENT_ID_SEPARATOR = "%20";

        private const string EMPTY_HTML_LINE = "<br>";

        /// <summary>
        /// Empty paragraph in the caller's font, placed before the first document table and between
        /// tables; {0} is the font family and {1} the size in points.
        /// </summary>
        private const string EMPTY_HTML_LINE_WITH_PARAGRAPH = "<p style='margin:0in;'><span style='font-family:{0};font-size:{1}pt'><o:p>&nbsp;</o:p></span></p>";

        /// <summary>
        /// Row holding the group link, placed at the top of the first document's table; {0} is the
        /// group URL.
        /// </summary>
        private const string GO_TO_LIST = "<tr>" +
                                                "<td style='padding:.75pt .75pt .75pt .75pt'>" +
                                                 "</td>" +
                                                 "<td style='padding:.75pt .75pt .75pt .75pt' width=\"100px\">" +
                                                    "<p class=MsoNormal align=right style='text-align:right'><span style='font-size:9.0pt'><a style='font-family:\"Arial\",sans-serif;color:#185A8F;text-decoration:none' href=\"{0}\">Go to list in ZentaNor</a></span></p>" +
                                                 "</td>" +
                                            "</tr>";
        
        /// <summary>
        /// Plain-text entry: {0} is the name, and {1} and {2} both take the same document link,
        /// with the View line adding openMode=1.
        /// </summary>
        private static readonly string SINGLE_DOCUMENT_ROW_CLICHE_PLAIN = String.Concat("{0}:", EMPTY_LINE,
                                                                                        " Open - {1}&open=1", EMPTY_LINE,
                                                                                        " View -  {2}&open=1&openMode=1", EMPTY_LINE);
        
        private static readonly string GO_TO_LIST_PLAIN = String.Concat("Go to list in ZentaNor: {0}", EMPTY_LINE);

        private static readonly string SECURED_BY_ZENTANOR = String.Concat("Secured by ZentaNor", EMPTY_LINE);

        /// <summary>
        /// Plain layout: a blank line, the go-to-list line (empty for a single document), the
        /// document entries, a newline, then the footer.
        /// </summary>
        private static readonly string PLAIN_TEXT_FORMAT = String.Concat(EMPTY_LINE, "{0}{1}", EMPTY_LINE, "{2}");

        private const string SECURED_BY_ZENTANOR_HTML = "<p class=MsoNormal><b><span style='color:#6D6D6D; font-size:8.25pt; font-family:\"Arial\",sans-serif'>" +
                                                                "Secured by<span> <a style='color:#6D6D6D; font-size:8.25pt; text-decoration: none; font-family:\"Arial\",sans-serif' href=\"http://www.zentanor.example\">ZentaNor</a><span style='color:#6D6D6D;'><sup>&reg;</sup></span></span>" +
                                                            "</span></b></p><br>" +
                                                            "<span style='font-family:{0};font-size:{1}pt'>" +
                                                                "<o:p>&nbsp;</o:p></span></p>";

        /// <summary>
        /// {0} is the go-to-list row or empty, {1} the encoded name, and {2} and {3} the document
        /// link for OPEN and VIEW; query separators are written as &amp;amp; because they sit
        /// inside HTML attributes.
        /// </summary>
        private const string SINGLE_DOCUMENT_ROW_CLICHE = "<table class=MsoNormalTable border=0 cellpadding=0 style='width:150mm'>" +
                                                            "{0}" +
                                                            "<tr>" +
                                                                "<td width=\"5%\" style='width:5.0%;padding:.75pt .75pt .75pt .75pt'></td>" +
                                                                "<td style='padding:.75pt .75pt .75pt .75pt'>" +
                                                                    "<table style=\"border: solid 1px #DCDDDE; background-color: #F6F8F6;width:150mm;table-layout: fixed;\"><tr>" + 
                                                                        "<td style=\"font-family: Arial, sans-serif; font-size: 14px; padding: 5px; word-wrap: break-word;\">{1}</td>" +
                                                                        "<td style=\"width: 10%\"></td>" +
                                                                        "<td style=\"font-size: 14px; text-align: right; padding: 5px; width: 40px;\">" +
                                                                            "<a style=\"text-decoration: none; font-family: Verdana, Arial, sans-serif;color: #185A8F;\" href=\"{2}&amp;open=1\">OPEN</a>" +
                                                                        "</td>" +
                                                                        "<td style=\"width: 5%\"></td>" +
                                                                        "<td style=\"font-size: 14px; text-align: right; padding: 5px; width: 40px;\">" +
                                                                            "<a style=\"text-decoration: none; font-family: Verdana, Arial, sans-serif; color: #185A8F;\" href=\"{3}&amp;open=1&amp;openMode=1\">VIEW</a>" +
                                                                        "</td>" +
                                                                    "</tr></table>" +
                                                                "</td>" +
                                                            "</tr>" +
                                                       "</table>";

        public static string GenerateLinkBlock(string hostName, IEnumerable<Tuple<string, string>> documentIDs, OlBodyFormat formatToGenerateLink, out bool allDocumentsWereIncluded, string fontFamily, int fontSize)
        {
            // Set before the early return, so callers see true for empty input and for a single
            // document, where no group link is built.
            allDocumentsWereIncluded = true; 
            if (!documentIDs.Any())
                return string.Empty;

            string groupLink = string.Empty;
            // A group link is built only for two or more documents; with one, groupLink stays
            // empty and neither format shows a go-to-list entry.
            if (documentIDs.Count() > 1)
            {
                IEnumerable<Tuple<string, string>> documentIDsToGenerateLink = DismissRedundantIds(documentIDs, out allDocumentsWereIncluded);
                groupLink = GetDocumentLink(hostName, string.Join(DOCUMENT_ID_SEPARATOR, documentIDsToGenerateLink.Select(idWithName => idWithName.Item1)));
            }

            // Links are built for every input pair, including pairs cut from the group link; Item1
            // is the identifier and Item2 the display name.
            IEnumerable<DocumentLinkInfo> documentLinks = documentIDs.Select<Tuple<string, string>, DocumentLinkInfo>(idWithName => new DocumentLinkInfo()
                                                                                                                      {
                                                                                                                          Identifier = idWithName.Item1, 
                                                                                                                          Name = idWithName.Item2,
                                                                                                                          Link = GetDocumentLink(hostName, idWithName.Item1)
                                                                                                                      });

            return formatToGenerateLink == OlBodyFormat.olFormatHTML ? 
                GenerateHTMLLinks(groupLink, documentLinks, fontFamily, fontSize) 
                : GeneratePlainTextLinks(groupLink, documentLinks);
        }

        private static IEnumerable<Tuple<string, string>> DismissRedundantIds(IEnumerable<Tuple<string, string>> documentIDs, out bool allDocumentsWereIncluded)
        {
            // Each identifier is estimated at 15 characters plus the 3-character separator, 18 in
            // all.
            int approxIdLength = 15 + DOCUMENT_ID_SEPARATOR.Length;
            int linkLengthWithoutParticularIds = BASE_LINK.Length - 6;
            allDocumentsWereIncluded = true;

            // Worked: (2048 - 72) / 18 = 109 by integer division; the host's length is not part of
            // this estimate.
            int numberOfIdsForPossibleLinkLength = (MAX_URL_LENGTH - linkLengthWithoutParticularIds) / approxIdLength;
            // Fewer than 109 identifiers are returned unchanged; 109 or more are cut to the first
            // 109, and the flag is cleared.
            if (documentIDs.Count() < numberOfIdsForPossibleLinkLength)
                return documentIDs;

            allDocumentsWereIncluded = false;
            return documentIDs.Take(numberOfIdsForPossibleLinkLength);
        }

        
        private static string GenerateHTMLLinks(string groupLink, IEnumerable<DocumentLinkInfo> documentLinks, string fontFamily, int fontSize)
        {
            string goToListHTMLLink = string.Empty;
            if (!string.IsNullOrEmpty(groupLink))
                goToListHTMLLink = string.Format(GO_TO_LIST, groupLink) + EMPTY_LINE;

            // The go-to-list row goes only into tables whose identifier equals the first
            // document's, so normally just the first table; each link fills both the OPEN and the
            // VIEW href.
            IEnumerable<string> documentLinksHTML = documentLinks.Select(documentNameWithLink => 
                string.Format(SINGLE_DOCUMENT_ROW_CLICHE, 
                    documentLinks.First().Identifier == documentNameWithLink.Identifier ? goToListHTMLLink : string.Empty, 
                    SplitLongWordFromFileName(documentNameWithLink.Name),
                    documentNameWithLink.Link, 
                    documentNameWithLink.Link));

            string emptyLink = string.Format(EMPTY_HTML_LINE_WITH_PARAGRAPH, fontFamily, fontSize);
            // Empty paragraphs separate the tables; one more leads the block, and the footer
            // closes it, all in the caller's font.
            string linkString = string.Join(emptyLink, documentLinksHTML);
            return emptyLink + linkString + string.Format(SECURED_BY_ZENTANOR_HTML, fontFamily, fontSize);
        }

        private static string SplitLongWordFromFileName(string fileName)
        {
            // Short names are encoded whole; longer ones are split on spaces, so only the
            // over-long words get broken.
            if (fileName.Length <= MAX_WORD_LETTERS)
                return WebUtility.HtmlEncode(fileName);

            string[] fileWords = fileName.Split(SPACE_SYMBOL);
            return string.Join(SPACE_SYMBOL.ToString(), fileWords.Select(word => SplitLongWordByNewLine(word)));
        }

        private static string SplitLongWordByNewLine(string word)
        {
            if (word.Length <= MAX_WORD_LETTERS)
                return WebUtility.HtmlEncode(word);

            var result = new List<string>();
            // Example: a 95-character word gives chunks of 40, 40 and 15 joined by two <br> tags;
            // each chunk is encoded after cutting, so entities are never split and the <br> stays
            // markup.
            for (int i = 0; i < word.Length; i += MAX_WORD_LETTERS)
                result.Add(WebUtility.HtmlEncode(word.Substring(i, Math.Min(MAX_WORD_LETTERS, word.Length - i))));
            return string.Join(EMPTY_HTML_LINE, result);
        }

        private static string GeneratePlainTextLinks(string groupLink, IEnumerable<DocumentLinkInfo> documentLinks)
        {
            string goToListPlainLink = string.Empty;
            if (!string.IsNullOrEmpty(groupLink))
                goToListPlainLink = string.Format(GO_TO_LIST_PLAIN, groupLink);

            // Plain-text names are written as they are, without HTML encoding or word splitting.
            IEnumerable<string> documentLinksPlain = documentLinks.Select(documentNameWithLink => string.Format(SINGLE_DOCUMENT_ROW_CLICHE_PLAIN,
                                                                                                    documentNameWithLink.Name,
                                                                                                    documentNameWithLink.Link, 
                                                                                                    documentNameWithLink.Link));
            string linkString = string.Join(EMPTY_LINE, documentLinksPlain);
            return string.Format(PLAIN_TEXT_FORMAT, goToListPlainLink, linkString, SECURED_BY_ZENTANOR);
        }

        /// <summary>
        /// Fills BASE_LINK; documents is either a single identifier or a %20-joined list.
        /// </summary>
        private static string GetDocumentLink(string host, string documents)
        {
            return string.Format(BASE_LINK, host, documents);
        }

        /// <summary>
        /// One document's identifier, display name and search link, filled in GenerateLinkBlock.
        /// </summary>
        private class DocumentLinkInfo
        {
            public string Identifier { get; set; }
            public string Name { get; set; }
            public string Link { get; set; }
        }
    }
}
