/*
 * Holds the constants and per-instance state used to place document links into email bodies: URL
 * query fragments, HTML snippets for empty lines, a list of container file extensions, and format
 * strings for HTML and plain-text rows. The constructor only stores the three injected services
 * and builds no templates, so every format field starts out null and areLinkTemplatesInitialized
 * starts out false.
 */
namespace ZentaNor.Client.Common.Helpers
{
    using System;
    using System.Collections.Generic;
    using ZentaNor.Client.Common.Contracts.Interfaces;

    /// <summary>
    /// Placer for email links.
    /// </summary>
    public partial class EmailLinksPlacer : IEmailLinksPlacer
    {
        private const int MaxUrlLength = 2048;
        private const string EmptyHtmlLine = "<br>";
        /// <summary>
        /// Composite format string where {0} takes a font family and {1} a point size; for example,
        /// formatting with "Arial" and 11 yields font-size:11pt inside an empty Word-style
        /// paragraph.
        /// </summary>
        private const string EmptyHtmlLineWithParagraph = "<p style='margin:0in;'>" +
            "<span style='font-family:{0};font-size:{1}pt'><o:p>&nbsp;</o:p></span>" +
            "</p>";
        private const int MaxWordLetters = 40;
        private const char SpaceSymbol = ' ';

        private const string HtmlBodyStartCharacters = "<div class=WordSection1>";
        private const int WdStory = 6;

        private const string OpenParameter = "&open=1";
        /// <summary>
        /// Already contains the text of OpenParameter, so appending both to one URL would repeat
        /// "&amp;open=1".
        /// </summary>
        private const string ViewParameter = "&open=1&openMode=16385";
        private const string GoToParameter = "&NB=N";
        /// <summary>
        /// Placeholder {0} takes the version value, so formatting with 3 gives "&amp;ver=3".
        /// </summary>
        private const string VersionParameter = "&ver={0}";
        private const string DownloadParameter = "&download=Y";

        /// <summary>
        /// Entries have no leading dot and are lower case; a default List&lt;string&gt; comparison
        /// is case-sensitive, so a compared value must use the same form to match.
        /// </summary>
        private readonly List<string> containersExtensions = new List<string>
            {
                "ndfld",
                "ndcab",
                "ndflt",
                "ndws",
                "ndsq",
                "ndcs"
            };

        private bool areLinkTemplatesInitialized;
        private string textParagraphFormat;
        private string goToListFormat;
        private string securedByZentaNorHtmlFormat;

        private string singleDocumentRowFormat;
        private string singleContainerRowFormat;
        private string goToLinkPartFormat;
        private string securedLinkRowFormat;
        private string downloadCellFormat;
        private string linkExpirationDateRowFormat;
        private string downloadAllRowFormat;

        private string singleDocumentRowFormatPlain;
        private string singleContainerRowFormatPlain;
        private string singleDocumentSecuredLinkRowFormatPlain;
        private string singleDocumentSecuredLinkDownloadLinkPartFormatPlain;
        private string goToLinkPartFormatPlain;
        private string goToListPartFormatPlain;
        private string downloadAllFormatPlain;

        private DocumentLinksComparer documentLinksComparer;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IMarshalWrapper marshalWrapper;
        private readonly IMessageProvider messageProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailLinksPlacer"/> class.
        /// </summary>
        /// <param name="exceptionLogger">Exception logger.</param>
        /// <param name="marshalWrapper">Marshal wrapper.</param>
        /// <param name="messageProvider">Message Provider.</param>
        public EmailLinksPlacer(IExceptionLogger exceptionLogger, IMarshalWrapper marshalWrapper, IMessageProvider messageProvider)
        {
            // References are stored exactly as passed, with no validation of the arguments.
            this.exceptionLogger = exceptionLogger;
            this.marshalWrapper = marshalWrapper;
            this.messageProvider = messageProvider;
        }
    }
}
