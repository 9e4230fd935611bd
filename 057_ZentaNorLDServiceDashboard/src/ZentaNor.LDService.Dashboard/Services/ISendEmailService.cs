/*
 * Declares three email sends: a credentials expiration notice, a statistics report built from a
 * ServiceStatisticsEmailModel, and a test message sent with a supplied SmtpSettingsModel. Each
 * method takes a CancellationToken and returns nothing.
 */
namespace ZentaNor.LDService.Dashboard.Services
{
    #region Usings

    using System.Threading;

    using ZentaNor.LDService.Dashboard.Models;

    #endregion

    public interface ISendEmailService
    {
        /// <summary>
        /// Identifies the credentials by id and also passes hostName and userName as separate
        /// strings. isExpired is a single bool flag.
        /// </summary>
        void SendExpirationNotificationEmail(int credentialsId, string hostName, string userName, bool isExpired,
            CancellationToken cancellationToken);

        void SendStatisticsEmail(ServiceStatisticsEmailModel statisticsEmailModel, CancellationToken cancellationToken);

        void SendTestEmail(SmtpSettingsModel smtp, CancellationToken cancellationToken);
    }
}
