/*
 * Writes a two-part MIME message and a plain text file into a fresh temporary folder, then reads
 * both through an EmailDataReader built with the .msg and .eml parsers. It checks that only the
 * .eml file counts as e-mail and that its headers, date and attachment come back in the reader's
 * formats. The folder is removed in the finally block whatever the asserts do.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZentaNor.EmailData;
using ZentaNor.EmailData.Parsers;

namespace ZentaNor.Tests.Import
{
    // Job B11: the e-mail data of an .eml file, read by the parser that takes its extension.
    public class EmailDataReaderTests
    {
        /// <summary>
        /// The body has two parts under boundary b1: a plain text part with no name, and a part
        /// marked as an attachment named report.txt, so exactly one attachment name is expected;
        /// lines end in CRLF as RFC 5322 requires.
        /// </summary>
        public const string Eml =
            "From: \"Ann Smith\" <ann@example.com>\r\n" +
            "To: bob@example.com, \"Carl Jones\" <carl@example.com>\r\n" +
            "Cc: dan@example.com\r\n" +
            "Subject: Quarterly report\r\n" +
            "Date: Tue, 01 Dec 2026 10:30:00 +0000\r\n" +
            "Message-ID: <msg-1@example.com>\r\n" +
            "References: <root-1@example.com> <reply-1@example.com>\r\n" +
            "MIME-Version: 1.0\r\n" +
            "Content-Type: multipart/mixed; boundary=\"b1\"\r\n" +
            "\r\n" +
            "--b1\r\n" +
            "Content-Type: text/plain\r\n" +
            "\r\n" +
            "Hello\r\n" +
            "--b1\r\n" +
            "Content-Type: text/plain; name=\"report.txt\"\r\n" +
            "Content-Disposition: attachment; filename=\"report.txt\"\r\n" +
            "\r\n" +
            "numbers\r\n" +
            "--b1--\r\n";

        [Fact]
        public void EmlFileIsReadIntoEmailData()
        {
            // A GUID in "N" format (32 hex digits, no dashes) gives each run its own folder.
            var folder = Path.Combine(Path.GetTempPath(), "zn-eml-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var emlPath = Path.Combine(folder, "report.eml");
                File.WriteAllText(emlPath, Eml);
                var textPath = Path.Combine(folder, "notes.txt");
                File.WriteAllText(textPath, "not a mail");
                var reader = new EmailDataReader(new MsgEmailParser(), new EmlEmailParser());

                var email = reader.ReadEmailData(emlPath);

                Assert.True(reader.IsEmail(emlPath));
                Assert.False(reader.IsEmail(textPath));
                // A file that is not e-mail is expected to give null rather than throw.
                Assert.Null(reader.ReadEmailData(textPath));
                Assert.Equal("Ann Smith (ann@example.com)", email.From);
                // Addresses are expected joined with "; ", a display name written as Name
                // (address), and a bare address left as it is.
                Assert.Equal("bob@example.com; Carl Jones (carl@example.com)", email.To);
                Assert.Equal("dan@example.com", email.CC);
                Assert.Equal("Quarterly report", email.Subject);
                // The +0000 offset in the Date header is expected back as a UTC DateTime.
                Assert.Equal(new DateTime(2026, 12, 1, 10, 30, 0, DateTimeKind.Utc), email.SentDate);
                Assert.Contains("msg-1@example.com", email.MessageId);
                // Contains is used for both ids, so surrounding angle brackets may stay; the
                // conversation id must carry the first id in References.
                Assert.Contains("root-1@example.com", email.EmlConversationId);
                Assert.Equal(new[] { "report.txt" }, email.Attachments.Select(attachment => attachment.Name));
            }
            finally
            {
                // The recursive delete removes both written files together with the folder.
                Directory.Delete(folder, true);
            }
        }
    }
}
