/*
 * The contract for building notification email bodies as strings, and for wrapping rendered HTML
 * into a MimeKit entity.
 */
using MimeKit;
using ZentaNor.LDService.Dashboard.Models;

namespace ZentaNor.LDService.Dashboard.Services
{
    public interface IEmailRenderer
    {
        string GetSmtpTestEmailBody();
        string GetStatisticsEmailBody(ServiceStatisticsEmailModel model);
        string GetExpireEmailBody(ExpiredEmailModel model);
        MimeEntity GetStatisticsEmailHtmlBody(string emailHtmlBody);
    }
}
