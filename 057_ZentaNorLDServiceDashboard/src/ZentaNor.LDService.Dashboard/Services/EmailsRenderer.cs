/*
 * Builds the HTML bodies of the service's e-mails as strings and can wrap a finished body in a
 * MimeKit HTML part. Every body goes through Page, which adds the doctype, html and body tags.
 * Table rows go through Row, which HTML-encodes each cell through Encode. The statistics body is
 * built in a fixed order: a heading and status line, a totals table, a per-cabinet table, and then
 * an error table only when there are error logs.
 */
using System.Linq;
using System.Net;
using System.Text;
using MimeKit;
using MimeKit.Text;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Dashboard.Models;

namespace ZentaNor.LDService.Dashboard.Services
{
    /// <summary>
    /// Writes the HTML bodies of the service's e-mails: the SMTP test, the daily statistics and the credentials expiration.
    /// </summary>
    public class EmailsRenderer : IEmailRenderer
    {
        /// <summary>
        /// Inserted into the markup without encoding, so it must stay free of HTML-special
        /// characters.
        /// </summary>
        private const string ProductName = "ZentaNor valsaLia";

        public string GetSmtpTestEmailBody()
        {
            return Page($"<p>This is a test e-mail of {ProductName}: its SMTP settings work.</p>");
        }

        public string GetStatisticsEmailBody(ServiceStatisticsEmailModel model)
        {
            var body = new StringBuilder();
            body.Append($"<h1>{ProductName} statistics</h1>");
            // Both the server time and the URL are encoded. Encoding the URL also escapes quotes,
            // so the value cannot end the href attribute early.
            body.Append($"<p>Server time: {Encode(model.ServerTime)}. Service: {(model.IsServicePaused ? "paused" : "running")}. ")
                .Append($"<a href=\"{Encode(model.Url)}\">Open the dashboard</a></p>");
            body.Append("<table>")
                .Append(Row("th", "Documents", "Synchronized in the last 24 hours", "Errors in the last 24 hours", "Storage"))
                .Append(Row("td", NumberToStringHelper.ToString(model.DocumentsCount), NumberToStringHelper.ToString(model.DocumentsSyncedForLast24H),
                    NumberToStringHelper.ToString(model.SyncErrorCountForLast24H), NumberToStringHelper.ToByteSize(model.StorageFileSize)))
                .Append("</table>");

            body.Append("<h2>Cabinets</h2><table>").Append(Row("th", "Cabinet", "Status", "Documents", "Errors in the last 24 hours"));
            // A null Cabinets list yields the table with only its header row.
            foreach (var cabinet in model.Cabinets ?? Enumerable.Empty<CabinetStatisticsEmailModel>())
            {
                var status = cabinet.CabinetSyncStatusDisplayInfo;
                // With a null status the three slots are empty, and Trim turns the remaining "  "
                // into an empty cell.
                body.Append(Row("td", $"{cabinet.Name} ({cabinet.Id})", $"{status?.SyncStatusMessage} {status?.LabelForSyncDate} {status?.SyncDateIso}".Trim(),
                    NumberToStringHelper.ToString(cabinet.DocumentsCount), NumberToStringHelper.ToString(cabinet.SyncErrorsCount)));
            }

            body.Append("</table>");

            // True only for a non-null list with at least one entry; otherwise the whole Errors
            // heading and table are left out.
            if (model.ErrorLogs?.Any() == true)
            {
                body.Append("<h2>Errors</h2><table>").Append(Row("th", "Logged (UTC)", "Level", "Cabinet", "Document", "Message"));
                foreach (var log in model.ErrorLogs)
                {
                    // The "u" format writes the time year first with a trailing Z. Row encodes
                    // each cell, including the message.
                    body.Append(Row("td", log.Logged.ToString("u"), log.Level, log.CabinetId, log.DocumentId, log.Message));
                }

                body.Append("</table>");
            }

            return Page(body.ToString());
        }

        public string GetExpireEmailBody(ExpiredEmailModel model)
        {
            return Page($"<h1>{Encode(model.BodyTitle)}</h1>" +
                        $"<p>The credentials {model.Id} of {Encode(model.UserName)} must be signed in again: " +
                        $"<a href=\"{Encode(model.Url)}\">open the dashboard</a>.</p>");
        }

        /// <summary>
        /// Puts the given HTML string into a text/html MIME part unchanged; it neither builds nor
        /// checks the HTML.
        /// </summary>
        public MimeEntity GetStatisticsEmailHtmlBody(string emailHtmlBody)
        {
            return new TextPart(TextFormat.Html) { Text = emailHtmlBody };
        }

        private static string Page(string body) => $"<!DOCTYPE html><html><body>{body}</body></html>";

        /// <summary>
        /// Wraps every value in the given tag: Row("td", "a&lt;b", null) gives
        /// &lt;tr&gt;&lt;td&gt;a&amp;lt;b&lt;/td&gt;&lt;td&gt;&lt;/td&gt;&lt;/tr&gt;.
        /// </summary>
        private static string Row(string cell, params string[] values) =>
            "<tr>" + string.Concat(values.Select(value => $"<{cell}>{Encode(value)}</{cell}>")) + "</tr>";

        /// <summary>
        /// Null becomes an empty string, so a missing value renders as empty text.
        /// </summary>
        private static string Encode(string value) => WebUtility.HtmlEncode(value ?? string.Empty);
    }
}
