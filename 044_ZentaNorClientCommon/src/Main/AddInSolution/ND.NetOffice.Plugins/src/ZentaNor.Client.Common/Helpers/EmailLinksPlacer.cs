/*
 * Turns a list of document link records into a block of links for an Outlook message body, as
 * either HTML or plain text. GenerateLinkBlock is the entry point. It builds an optional "go to
 * list" filter link over the distinct unsecured documents, trimmed to fit a URL length limit,
 * assigns each unsecured entry its own Link, and then hands off to the HTML or plain-text
 * generator. Both generators show secured entries with view and optional download links, and they
 * batch "download all" links when downloads are allowed for several secured entries. The format
 * strings they fill are instance fields built by InitializeLinkTemplates, which has to run before
 * any generator formats with them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using System.Windows.Input;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Rest.Contracts.Models.V2;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace ZentaNor.Client.Common.Helpers
{
    public partial class EmailLinksPlacer : IEmailLinksPlacer
    {
        /// <summary>
        /// An empty list returns an empty string and leaves allDocumentsWereIncluded true. The
        /// group link is built only when the unsecured entries have at least two distinct
        /// identifiers, so a single identifier gives no group link. allDocumentsWereIncluded turns
        /// false only when DismissRedundantIds drops identifiers. Any format other than
        /// olFormatHTML gets the plain-text block.
        /// </summary>
        private string GenerateLinkBlock(string hostName, List<DocumentLinkInfo> documentLinksInfo, OlBodyFormat formatToGenerateLink, string fontFamily, int fontSize, bool addNdBranding, string text, bool allowDownloadForSecuredLinks, DateTime? expirationDate, out bool allDocumentsWereIncluded)
        {
            allDocumentsWereIncluded = true;
            if (documentLinksInfo.Any() == false)
            {
                return String.Empty;
            }

            string groupLink = string.Empty;
            // docIds is a deferred query, so Count and DismissRedundantIds each re-run the filter
            // and Distinct over documentLinksInfo.
            var docIds = documentLinksInfo.Where(info => info.IsSecuredLink == false)
                .Select(i => i.Identifier)
                .Distinct();

            if (docIds.Count() > 1)
            {
                groupLink = DocumentLinkHelper.GetFilterLink(DismissRedundantIds(docIds,
                                                                                 out allDocumentsWereIncluded),
                                                             hostName);
            }
            
            // Each unsecured entry gets its Link here, before either generator reads it. A
            // container extension gives a cabinet link when the extension is exactly "ndcab"
            // (case-sensitive, while IsContainerExtension ignores case); any other container gives
            // a container link built from Id. A plain document gets a filter link built from its
            // Identifier. Secured entries keep the Link they came with.
            documentLinksInfo.Where(x => x.IsSecuredLink == false).ToList().ForEach(documentLink => { documentLink.Link = this.IsContainerExtension(documentLink.Extension) ? (string.Equals(documentLink.Extension, "ndcab") ? DocumentLinkHelper.GetCabinetLink(documentLink.Id, hostName) :
                                                                                                                                                                                            DocumentLinkHelper.GetContainerLink(documentLink.Id, hostName)) : DocumentLinkHelper.GetFilterLink(documentLink.Identifier, hostName); });

            if (formatToGenerateLink == OlBodyFormat.olFormatHTML)
            {
                return GenerateHtmlLinks(hostName, groupLink, documentLinksInfo, fontFamily, fontSize, addNdBranding, text, allowDownloadForSecuredLinks, expirationDate);
            }
            else
            {
                return GeneratePlainTextLinks(hostName, groupLink, documentLinksInfo, addNdBranding, allowDownloadForSecuredLinks, expirationDate);
            }
        }

        /// <summary>
        /// Works out how many identifiers fit in one filter URL, counting 15 characters per
        /// identifier plus 3 for each "%20" separator. The template is 68 characters, and
        /// subtracting 6 for its two 3-character placeholders leaves 62 fixed characters. For
        /// example, with a MaxUrlLength of 2000, (2000 - 62) / 18 = 107. Only a count below that
        /// maximum comes back unchanged; otherwise the first maximum-many identifiers are taken and
        /// allDocumentsWereIncluded is set false.
        /// </summary>
        private IEnumerable<string> DismissRedundantIds(IEnumerable<string> documentIDs, out bool allDocumentsWereIncluded)
        {
            const int symbolsPerId = 15;
            const int symbolsPerDistinction = 6;
            int symbolsPerSeparator = "%20".Length;
            int symbolsPerAnotherIdsTemplate = "https://{0}/neWeb2/searchRes.aspx?newSearch=E&filter=%3D999%28{1}%29".Length - symbolsPerDistinction;
            allDocumentsWereIncluded = true;
            int anotherIDsMaxCount = (MaxUrlLength - symbolsPerAnotherIdsTemplate) / (symbolsPerId + symbolsPerSeparator);
            if (documentIDs.Count() < anotherIDsMaxCount)
            {
                return documentIDs;
            }

            allDocumentsWereIncluded = false;
            return documentIDs.Take(anotherIDsMaxCount);
        }

        /// <summary>
        /// Starts the HTML with the caller's text in a pre paragraph, or with an empty line when
        /// text is null or empty. Entries are split into a secured group and an unsecured group,
        /// emitted in the order each key first appears in documentLinks. Unsecured rows are joined
        /// with empty-line paragraphs, and the group-link row is placed inside the row that matches
        /// the first unsecured entry. The block always ends with an empty line, preceded by the
        /// branding paragraph when addNdBranding is set.
        /// </summary>
        private string GenerateHtmlLinks(string hostName, string groupLink, IEnumerable<DocumentLinkInfo> documentLinks, string fontFamily, int fontSize, bool addNdBranding, string text = null, bool allowDownloadForSecuredLinks = false, DateTime? expirationDate = null)
        {
            string goToListHtmlLink = string.Empty;
            if (!string.IsNullOrEmpty(groupLink))
            {
                // The list link is a table row, filled into the {0} slot at the top of a document
                // or container row table.
                goToListHtmlLink = string.Format(this.goToListFormat, groupLink) + Environment.NewLine;
            }

            var groups = from linkInfo in documentLinks
                group linkInfo by linkInfo.IsSecuredLink;
            string emptyLineHtml = string.Format(EmptyHtmlLineWithParagraph, fontFamily, fontSize);
            string html = string.IsNullOrEmpty(text) ? emptyLineHtml : string.Format(this.textParagraphFormat, fontFamily, fontSize, text);
            foreach (var group in groups)
            {
                if (group.Key)
                {
                    // The expiration row and an empty line come before the secured rows only when
                    // expirationDate has a value. The date is written as yyyy-MM-dd inside the
                    // localized LinksExpireFormat text.
                    html += expirationDate.HasValue ? string.Format(this.linkExpirationDateRowFormat, string.Format(Resources.LinksExpireFormat, expirationDate.Value.ToString("yyyy-MM-dd"))) + emptyLineHtml : string.Empty;
                    html += GetSecuredLinksHtml(group, hostName, allowDownloadForSecuredLinks, emptyLineHtml);
                }
                else
                {
                    // linksList is materialized so GetHtmlLink can take its first entry for each
                    // row without re-enumerating the group.
                    var linksList = group.ToList();
                    var linkFormats = from documentNameWithLink in linksList
                        select GetHtmlLink(linksList, documentNameWithLink, goToListHtmlLink, allowDownloadForSecuredLinks);

                    string unSecuredLinkHtml = string.Join(emptyLineHtml, linkFormats);
                    html += unSecuredLinkHtml;
                }
            }

            if (!addNdBranding)
            {
                return html + emptyLineHtml;
            }

            // The branding paragraph uses the same font family and size for its trailing empty
            // span.
            return html + string.Format(this.securedByZentaNorHtmlFormat, fontFamily, fontSize) + emptyLineHtml;
        }

        /// <summary>
        /// The go-to-list row goes only into rows whose Identifier and Version match the first
        /// entry of documentLinks, with a missing Version compared as 0, so an entry repeating the
        /// first one also gets it. A document with a Version gets the version parameter appended to
        /// both its open and view hrefs and has no go-to cell. An unversioned document gets no
        /// parameter but gets a go-to cell pointing at its Link. Containers get a single open row
        /// labelled with the container type.
        /// </summary>
        private string GetHtmlLink(IEnumerable<DocumentLinkInfo> documentLinks, DocumentLinkInfo documentLinkInfo, string goToListHtmlLink, bool allowDownloadForSecuredLinks)
        {
            DocumentLinkInfo firstFile = documentLinks.First();
            if (!this.IsContainerExtension(documentLinkInfo.Extension))
            {
                return string.Format(
                    this.singleDocumentRowFormat,
                    firstFile.Identifier == documentLinkInfo.Identifier && firstFile.Version.GetValueOrDefault() == documentLinkInfo.Version.GetValueOrDefault() ? goToListHtmlLink : string.Empty,
                    GenerateFileNameString(documentLinkInfo, true),
                    documentLinkInfo.Link,
                    documentLinkInfo.Version.HasValue ? string.Format(VersionParameter, documentLinkInfo.Version.Value) : string.Empty,
                    documentLinkInfo.Version.HasValue ? string.Empty : string.Format(this.goToLinkPartFormat, documentLinkInfo.Link));
            }
            else
            {
                return string.Format(this.singleContainerRowFormat, firstFile.Identifier == documentLinkInfo.Identifier && firstFile.Version.GetValueOrDefault() == documentLinkInfo.Version.GetValueOrDefault() ? goToListHtmlLink : string.Empty, this.GenerateContainerNameString(documentLinkInfo), documentLinkInfo.Link);
            }
        }

        /// <summary>
        /// Emits one table per secured entry. When downloads are allowed, the view href is
        /// DownloadLink and an extra download cell appends DownloadParameter; otherwise the view
        /// href is Link. With downloads allowed and more than one entry, the download links are
        /// also gathered into download-all links through
        /// DocumentLinkHelper.CreateOrAppendDownloadAllLink.
        /// </summary>
        private string GetSecuredLinksHtml(IEnumerable<DocumentLinkInfo> securedLinks, string hostName, bool allowDownloads, string emptyLineHtml)
        {
            List<string> rows = new List<string>();
            string curLink = string.Empty;
            bool shouldAddDownloadAll = allowDownloads && securedLinks.Count() > 1;
            foreach (DocumentLinkInfo securedLink in securedLinks)
            {
                if (shouldAddDownloadAll)
                {
                    string tmpCurLink;
                    // When the helper returns false, the link gathered so far, if any, is written
                    // as its own download-all row before the helper's output replaces it, so that
                    // row comes ahead of the current entry's row. curLink takes the helper's
                    // output whether the call returns true or false.
                    if (DocumentLinkHelper.CreateOrAppendDownloadAllLink(curLink, hostName, securedLink.DownloadLink, out tmpCurLink) == false)
                    {
                        if (string.IsNullOrEmpty(curLink) == false)
                        {
                            rows.Add(string.Format(this.downloadAllRowFormat, curLink));
                        }
                    }
                    curLink = tmpCurLink;
                }
                string downloadCell = allowDownloads ? string.Format(this.downloadCellFormat, securedLink.DownloadLink + DownloadParameter) : string.Empty;
                rows.Add(string.Format(this.securedLinkRowFormat, GenerateFileNameString(securedLink, true), downloadCell, allowDownloads ? securedLink.DownloadLink : securedLink.Link));
            }

            // The loop never writes the last gathered download-all link, so it is flushed here
            // after all entries.
            if (shouldAddDownloadAll && !string.IsNullOrEmpty(curLink))
            {
                rows.Add(string.Format(this.downloadAllRowFormat, curLink));
            }
            return string.Join(emptyLineHtml, rows);
        }

        /// <summary>
        /// Builds the name followed by the localized type label in parentheses, then wraps and
        /// HTML-encodes it through SplitNameToLines. An unknown extension gives empty parentheses.
        /// </summary>
        private string GenerateContainerNameString(DocumentLinkInfo documentLinkInfo)
        {
            string linkItemName = string.Concat(documentLinkInfo.Name, " (", GetContainerTypeLabel(documentLinkInfo.Extension), ")");
            return this.SplitNameToLines(linkItemName);
        }

        private string GetContainerTypeLabel(string extension)
        {
            // Matching is exact and case-sensitive, and any extension outside these six returns an
            // empty string.
            switch (extension)
            {
                case "ndfld":
                    {
                        return Resources.FolderContainerLabel;
                    }
                case "ndcab":
                    {
                        return Resources.CabinetContainerLabel;
                    }
                case "ndflt":
                    {
                        return Resources.FilterContainerLabel;
                    }
                case "ndws":
                    {
                        return Resources.WorkspaceContainerLabel;
                    }
                case "ndsq":
                    {
                        return Resources.SavedSearchContainerLabel;
                    }
                case "ndcs":
                    {
                        return Resources.CollaborationSpaceContainerLabel;
                    }
            }

            return string.Empty;
        }

        /// <summary>
        /// Case-insensitive membership test against containersExtensions. It decides both the link
        /// kind assigned in GenerateLinkBlock and the row layout chosen by both generators.
        /// </summary>
        private bool IsContainerExtension(string extension)
        {
            return this.containersExtensions.Any(i => string.Equals(i, extension, StringComparison.OrdinalIgnoreCase));
        }

        private string GenerateFileNameString(DocumentLinkInfo documentLinkInfo, bool splitNameToLines)
        {
            // The version suffix is added only when Version is present and ForceDocumentLink is
            // false: Name "Report", Extension "docx" and VersionLabel "3" give "Report.docx v3".
            // The plain-text path passes false and gets the raw name, neither encoded nor wrapped.
            string linkItemName = documentLinkInfo.Version.HasValue && !documentLinkInfo.ForceDocumentLink ? documentLinkInfo.Name + "." + documentLinkInfo.Extension + " v" + documentLinkInfo.VersionLabel : documentLinkInfo.Name + "." + documentLinkInfo.Extension;
            if (splitNameToLines == false)
            {
                return linkItemName;
            }

            return SplitNameToLines(linkItemName);
        }

        /// <summary>
        /// Names no longer than MaxWordLetters are only HTML-encoded. Longer names are split on
        /// SpaceSymbol, and each word is cut into MaxWordLetters-sized pieces. Each piece is
        /// encoded, the pieces are joined with EmptyHtmlLine, and the words are rejoined with
        /// SpaceSymbol.
        /// </summary>
        private string SplitNameToLines(string linkItemName)
        {
            if (linkItemName.Length <= MaxWordLetters)
                return System.Net.WebUtility.HtmlEncode(linkItemName);

            string[] words = linkItemName.Split(SpaceSymbol);
            return String.Join(
                SpaceSymbol.ToString(),
                words.Select(word => String.Join(EmptyHtmlLine, SplitLongWord(word).Select(System.Net.WebUtility.HtmlEncode))));
        }

        /// <summary>
        /// Cuts the word into consecutive chunks of MaxWordLetters characters, with the last chunk
        /// possibly shorter. With MaxWordLetters of 10, a 25-character word runs i = 0, 10, 20 and
        /// yields chunks of 10, 10 and 5 characters.
        /// </summary>
        private List<string> SplitLongWord(string word)
        {
            if (word.Length <= MaxWordLetters)
            {
                return new List<string>() { word };
            }

            List<string> wordLines = new List<string>();
            for (int i = 0; i < word.Length; i += MaxWordLetters)
            {
                wordLines.Add(word.Substring(i, Math.Min(MaxWordLetters, word.Length - i)));
            }

            return wordLines;
        }

        private string GeneratePlainTextLinks(string hostName, string groupLink, IEnumerable<DocumentLinkInfo> documentLinks, bool addNdBranding, bool allowDownloadForSecuredLinks, DateTime? expirationDate = null)
        {
            // The list counts as secured only when every entry is secured. A mixed list gets
            // neither the expiration line nor download-all links, although GetPlainTextLink still
            // gives each secured entry the secured layout. The sections are appended in a fixed
            // order: group link, expiration, entries, branding.
            bool isSecuredLink = documentLinks.All(linkInfo => linkInfo.IsSecuredLink);
            StringBuilder stringBuilder = new StringBuilder();

            InsertGroupLink(stringBuilder, groupLink);
            InsertExpirationDate(stringBuilder, isSecuredLink, expirationDate);
            InsertDocumentLinks(stringBuilder, documentLinks, isSecuredLink, allowDownloadForSecuredLinks, hostName);
            InsertBranding(stringBuilder, addNdBranding);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Writes a blank line and then the go-to-list line, or nothing when there is no group
        /// link.
        /// </summary>
        private void InsertGroupLink(StringBuilder stringBuilder, string groupLink)
        {
            if (!string.IsNullOrEmpty(groupLink))
            {
                stringBuilder.AppendLine(string.Empty);
                stringBuilder.AppendLine(string.Format(this.goToListPartFormatPlain, groupLink));
            }
        }

        private void InsertExpirationDate(StringBuilder stringBuilder, bool isSecuredLinks, DateTime? expirationDate)
        {
            // The expiration line appears only for an all-secured list with a date, after its own
            // leading blank line.
            if (isSecuredLinks && expirationDate.HasValue)
            {
                stringBuilder.AppendLine(string.Empty);
                stringBuilder.AppendLine(string.Format(string.Format(Resources.LinksExpireFormat, expirationDate.Value.ToString("yyyy-MM-dd"))));
            }
        }

        /// <summary>
        /// Plain-text counterpart of GetSecuredLinksHtml. Download-all links are batched only when
        /// the whole list is secured, downloads are allowed and there are at least two entries. A
        /// batch the helper no longer extends is written, with a blank line, ahead of the current
        /// entry. Every entry is followed by a blank line.
        /// </summary>
        private void InsertDocumentLinks(StringBuilder stringBuilder, IEnumerable<DocumentLinkInfo> documentLinks, bool isSecuredLinks, bool allowDownloadForSecuredLinks, string hostName)
        {
            string curLink = string.Empty;
            bool shouldAddDownloadAll = isSecuredLinks && allowDownloadForSecuredLinks && documentLinks.Count() > 1;
            foreach (DocumentLinkInfo documentLink in documentLinks)
            {
                if (shouldAddDownloadAll)
                {
                    string tmpCurLink;
                    if (DocumentLinkHelper.CreateOrAppendDownloadAllLink(curLink, hostName, documentLink.DownloadLink, out tmpCurLink) == false)
                    {
                        if (string.IsNullOrEmpty(curLink) == false)
                        {
                            stringBuilder.AppendLine(string.Format(this.downloadAllFormatPlain, curLink));
                            stringBuilder.AppendLine(string.Empty);
                        }
                    }
                    curLink = tmpCurLink;
                }

                // When no group link or expiration line was written, the builder is still empty,
                // so a leading blank line is added to match the spacing those sections start with.
                if (stringBuilder.Length == 0)
                {
                    stringBuilder.AppendLine(string.Empty);
                }
                stringBuilder.AppendLine(GetPlainTextLink(documentLink, allowDownloadForSecuredLinks));
                stringBuilder.AppendLine(string.Empty);
            }

            // Flushes the final download-all link, which the loop itself never writes.
            if (shouldAddDownloadAll == true && string.IsNullOrEmpty(curLink) == false)
            {
                stringBuilder.AppendLine(string.Format(this.downloadAllFormatPlain, curLink));
                stringBuilder.AppendLine(string.Empty);
            }
        }

        /// <summary>
        /// The branding label goes last, after the final blank line of the entries.
        /// </summary>
        private void InsertBranding(StringBuilder stringBuilder, bool addNdBranding)
        {
            if (addNdBranding)
            {
                stringBuilder.AppendLine(Resources.SecuredByZentaNorLabel);
            }
        }

        /// <summary>
        /// Containers are checked first, so a secured container gets the container layout with its
        /// Link rather than view or download lines.
        /// </summary>
        private string GetPlainTextLink(DocumentLinkInfo documentLinkInfo, bool allowDownloadForSecuredLinks)
        {
            if (!IsContainerExtension(documentLinkInfo.Extension))
            {
                if (!documentLinkInfo.IsSecuredLink)
                {
                    return GetPlainTextDocumentLink(documentLinkInfo);
                }

                return GetPlainTextDocumentSecuredLink(documentLinkInfo, allowDownloadForSecuredLinks);
            }

            return GetPlainTextContainerLink(documentLinkInfo);
        }

        private string GetPlainTextDocumentLink(DocumentLinkInfo documentLinkInfo)
        {
            // Fills the name, the link used in both the open and view lines, the version
            // parameter, and the go-to line, which is added only for unversioned documents.
            return string.Format(
                this.singleDocumentRowFormatPlain,
                GenerateFileNameString(documentLinkInfo, false),
                documentLinkInfo.Link,
                documentLinkInfo.Version.HasValue ? string.Format(VersionParameter, documentLinkInfo.Version.Value) : string.Empty,
                documentLinkInfo.Version.HasValue ? string.Empty : string.Format(this.goToLinkPartFormatPlain, documentLinkInfo.Link));
        }

        private string GetPlainTextDocumentSecuredLink(DocumentLinkInfo documentLinkInfo, bool allowDownloadForSecuredLinks)
        {
            // With downloads allowed, the view line points to DownloadLink and a download line is
            // added; otherwise the view line uses Link and there is no download line.
            return string.Format(
                this.singleDocumentSecuredLinkRowFormatPlain,
                GenerateFileNameString(documentLinkInfo, false),
                allowDownloadForSecuredLinks ? string.Format(this.singleDocumentSecuredLinkDownloadLinkPartFormatPlain, documentLinkInfo.DownloadLink) : string.Empty,
                allowDownloadForSecuredLinks ? documentLinkInfo.DownloadLink : documentLinkInfo.Link);
        }

        private string GetPlainTextContainerLink(DocumentLinkInfo documentLinkInfo)
        {
            // Same label as GenerateContainerNameString, but without wrapping or HTML encoding.
            return string.Format(
                this.singleContainerRowFormatPlain,
                documentLinkInfo.Name + " (" + GetContainerTypeLabel(documentLinkInfo.Extension)
                                      + ")",
                documentLinkInfo.Link);
        }

        /// <summary>
        /// Two entries are equal when both Identifier and Version match, and a null Version equals
        /// only another null. The hash maps a null Version to 0, so null and 0 share a hash without
        /// being equal, while equal entries still hash alike.
        /// </summary>
        private class DocumentLinksComparer : IEqualityComparer<DocumentLinkInfo>
        {
            public bool Equals(DocumentLinkInfo object1, DocumentLinkInfo object2)
            {
                return object1.Identifier == object2.Identifier && object1.Version == object2.Version;
            }

            public int GetHashCode(DocumentLinkInfo obj)
            {
                return string.Format("{0}_{1}", obj.Identifier, obj.Version.GetValueOrDefault()).GetHashCode();
            }
        }

        private void WriteHistoryEmailLinkLogAction(IList<DocumentLinkInfo> documents, INdFileExplorerAdapter adapter)
        {
            // Registers one emailed-link action per non-container document, keyed by Identifier.
            // Containers are skipped, and a null adapter makes the loop do nothing.
            foreach (DocumentLinkInfo documentLinkInfo in documents.Where(i => !IsContainerExtension(i.Extension)))
            {
                if (adapter != null)
                {
                    adapter.RegisterDocumentEmailLinkAction(documentLinkInfo.Identifier, "Emailed Link (renviDex)");
                }
            }
        }

        /// <summary>
        /// Builds every format template once per instance, guarded by areLinkTemplatesInitialized,
        /// and reads the Resources text at that moment, so later calls keep those strings. The
        /// generators call string.Format on these fields, so this method has to run before them.
        /// </summary>
        private void InitializeLinkTemplates()
        {
            if (this.areLinkTemplatesInitialized == false)
            {
                this.downloadAllFormatPlain = Resources.DownloadAllLinkPlainText + " - {0}";

                this.goToListPartFormatPlain = Resources.GoToListText + ": {0}";

                this.goToLinkPartFormatPlain = " " + Environment.NewLine + " " + Resources.GoToLinkText + " - {0}&NB=N";

                this.singleDocumentSecuredLinkDownloadLinkPartFormatPlain = " " + Environment.NewLine + " " + Resources.DownloadLinkText + " - {0}&download=Y";

                this.singleDocumentSecuredLinkRowFormatPlain = "{0}:{1} " + Environment.NewLine + " " + Resources.ViewLinkText + " - {2}";

                this.singleContainerRowFormatPlain = "{0}: " + Environment.NewLine + " " + Resources.OpenLinkText + " - {1}";

                // Plain document row: {0} is the name, {1} the link used for both the open and
                // view lines, {2} the version parameter and {3} the optional go-to line.
                this.singleDocumentRowFormatPlain = "{0}: " + Environment.NewLine + " " + Resources.OpenLinkText + " - {1}&open=1{2} " + Environment.NewLine + " " + Resources.ViewLinkText + " - {1}&open=1&openMode=16385{2} {3}";

                this.downloadAllRowFormat = "<table style=\"width:150mm;table-layout: fixed;\"><tr><td style=\"text-align: right\"><a style=\"text-decoration: none; font-family: Verdana, Arial, sans-serif; color: #185A8F;\" href=\"{0}\">" + Resources.DownloadAllLinkText + "</a></td></tr></table>";

                // The interpolated string turns {{0}} into a literal {0}, leaving a placeholder
                // for the expiration text.
                this.linkExpirationDateRowFormat = $"<table style=\"width:150mm;table-layout: fixed;\"><tr><td style=\"text-align: right\">{{0}}</td></tr></table>";

                this.downloadCellFormat = "<td style=\"font-size: 14px; text-align: right; padding: 5px; width: 40px;\"><a style=\"text-decoration: none; font-family: Verdana, Arial, sans-serif;color: #185A8F;\" href=\"{0}\">" + Resources.DownloadLinkText + "</a></td>";

                // Secured row: {0} is the name cell, {1} the optional download cell and {2} the
                // view href.
                this.securedLinkRowFormat = "<table style=\"border: solid 1px #DCDDDE; background-color: #F6F8F6;width:150mm;table-layout: fixed;\"><tr><td style=\"font-family: Arial, sans-serif; font-size: 14px; padding: 5px; word-wrap: break-word;\">{0}</td><td style=\"width: 10%\"></td>{1}<td style=\"width: 5%\"/><td style=\"font-size: 14px; text-align: right; padding: 5px; width: 40px;\"><a style=\"text-decoration: none; font-family: Verdana, Arial, sans-serif; color: #185A8F;\" href=\"{2}\">" + Resources.ViewLinkText + "</a></td></tr></table>";

                this.goToLinkPartFormat = "<td style=\"width: 5%\"/><td style=\"font-size: 14px; text-align: right; padding: 5px; width: " + Resources.GotoSectionWidth + ";\"><a style=\"text-decoration: none; font-family: Verdana, Arial, sans-serif; color: #185A8F;\" href=\"{0}&NB=N\">" + Resources.GoToLinkText + "</a></td>";

                // Container row: {0} is the optional go-to-list row, {1} the container label and
                // {2} the open href.
                this.singleContainerRowFormat = "<table class=MsoNormalTable border=0 cellpadding=0 style='width:150mm'>{0}<tr><td width=\"5%\" style='width:5.0%;padding:.75pt .75pt .75pt .75pt'></td><td style='padding:.75pt .75pt .75pt .75pt'><table style=\"border: solid 1px #DCDDDE; background-color: #F6F8F6;width:150mm;table-layout: fixed;\"><tr><td style=\"font-family: Arial, sans-serif; font-size: 14px; padding: 5px; word-wrap: break-word;\">{1}</td><td style=\"width: 10%\"></td><td style=\"font-size: 14px; text-align: right; padding: 5px; width: 40px;\"><a style=\"text-decoration: none; font-family: Verdana, Arial, sans-serif;color: #185A8F;\" href=\"{2}\">" + Resources.OpenLinkText + "</a></td></tr></table></td></tr></table>";

                // Document row: {0} is the optional go-to-list row, {1} the file name and {2} the
                // document link. {3} is the version parameter appended to both hrefs, and {4} is
                // the optional go-to cell.
                this.singleDocumentRowFormat = "<table class=MsoNormalTable border=0 cellpadding=0 style='width:150mm'>{0}<tr><td width=\"5%\" style='width:5.0%;padding:.75pt .75pt .75pt .75pt'></td><td style='padding:.75pt .75pt .75pt .75pt'><table style=\"border: solid 1px #DCDDDE; background-color: #F6F8F6;width:150mm;table-layout: fixed;\"><tr><td style=\"font-family: Arial, sans-serif; font-size: 14px; padding: 5px; word-wrap: break-word;\">{1}</td><td style=\"width: 10%\"></td><td style=\"font-size: 14px; text-align: right; padding: 5px; width: 40px;\"><a style=\"text-decoration: none; font-family: Verdana, Arial, sans-serif;color: #185A8F;\" href=\"{2}&open=1{3}\">" + Resources.OpenLinkText + "</a></td><td style=\"width: 5%\"/><td style=\"font-size: 14px; text-align: right; padding: 5px; width: 40px;\"><a style=\"text-decoration: none; font-family: Verdana, Arial, sans-serif; color: #185A8F;\" href=\"{2}&open=1&openMode=16385{3}\">" + Resources.ViewLinkText + "</a></td>{4}</tr></table></td></tr></table>";

                this.securedByZentaNorHtmlFormat = "<p class=MsoNormal><b><span style='color:#6D6D6D; font-size:8.25pt; font-family:\"Arial\",sans-serif'>" + Resources.SecuredByLabel + "<span> <a style='color:#6D6D6D; font-size:8.25pt; text-decoration: none; font-family:\"Arial\",sans-serif' href=\"http://www.vendor.example\">ZentaNor</a><span style='color:#6D6D6D;'><sup>&reg;</sup></span></span></span></b><br><span style='font-family:{0};font-size:{1}pt'><o:p>&nbsp;</o:p></span></p>";

                this.goToListFormat = "<tr><td style='padding:.75pt .75pt .75pt .75pt'></td><td style='padding:.75pt .75pt .75pt .75pt' width=\"100px\"><p class=MsoNormal align=right style='text-align:right'><span style='font-size:9.0pt'><a style='font-family:\"Arial\",sans-serif;color:#185A8F;text-decoration:none' href=\"{0}\">" + Resources.GoToListText + "</a></span></p></td></tr>";

                // {0} and {1} set the font family and size on both the span and the pre. {2} is
                // the caller's text, inserted as given inside pre so its line breaks are kept.
                this.textParagraphFormat = "<p style='margin:0in;'><span style='font-family:{0};font-size:{1}pt'><o:p><pre style='font-family:{0};font-size:{1}pt'>{2}</pre></o:p></span></p>";

                this.areLinkTemplatesInitialized = true;
            }
        }
    }
}
