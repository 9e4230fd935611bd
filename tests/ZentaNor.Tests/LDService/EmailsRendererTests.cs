/*
 * Renders the statistics and expired-credentials e-mail bodies from models and checks the output
 * by substring. The statistics model holds 2,500,000 documents, 3 × 1024 × 1024 bytes, and texts
 * containing &, < and >, so the asserts cover number formatting, size units and HTML encoding.
 */
using System;
using System.Collections.Generic;
using Xunit;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Services;

namespace ZentaNor.Tests.LDService
{
    // Job E3: the daily statistics and expired-credentials e-mails.
    public class EmailsRendererTests
    {
        private readonly EmailsRenderer renderer = new EmailsRenderer();

        [Fact]
        public void StatisticsEmailShowsTheFiguresCabinetsAndErrors()
        {
            var body = renderer.GetStatisticsEmailBody(new ServiceStatisticsEmailModel
            {
                Url = "http://127.0.0.1:9090/",
                DocumentsCount = 2500000,
                StorageFileSize = 3 * 1024 * 1024,
                Cabinets = new List<CabinetStatisticsEmailModel> { new CabinetStatisticsEmailModel { Id = "NG-ABCDEFGH", Name = "Legal & Tax", DocumentsCount = 1200 } },
                ErrorLogs = new List<LogModel> { new LogModel { Level = "Error", Logged = new DateTime(2024, 5, 1), Message = "Download <failed>" } }
            });

            // 2,500,000 documents are expected as "2.5 Million" and 3,145,728 bytes as "3 MB", so
            // sizes are counted in units of 1024.
            Assert.Contains("2.5 Million", body);
            Assert.Contains("3 MB", body);
            // The & in the cabinet name and the < > in the log message must come out HTML-encoded,
            // and the cabinet id follows its name in parentheses.
            Assert.Contains("Legal &amp; Tax (NG-ABCDEFGH)", body);
            Assert.Contains("1,200", body);
            Assert.Contains("Download &lt;failed&gt;", body);
            Assert.Contains("href=\"http://127.0.0.1:9090/\"", body);
        }

        [Fact]
        public void ExpiredCredentialsEmailNamesTheUserAndLinksTheDashboard()
        {
            // The body title is expected inside an h1 element and the URL inside an href
            // attribute.
            var body = renderer.GetExpireEmailBody(new ExpiredEmailModel { Id = 7, UserName = "ann", BodyTitle = "Credentials expired", Url = "http://127.0.0.1:9090/" });

            Assert.Contains("<h1>Credentials expired</h1>", body);
            Assert.Contains("ann", body);
            Assert.Contains("href=\"http://127.0.0.1:9090/\"", body);
        }
    }
}
