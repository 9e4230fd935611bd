/*
 * Builds and sends notification emails over SMTP with MailKit: credential-expiry warnings, service
 * statistics reports and SMTP test messages. The expiry and statistics methods read the dashboard
 * link and the stored SMTP settings from the settings manager and get their body from the email
 * renderer. The test method instead uses the SMTP settings passed in by its caller. Every path
 * ends in SendMessage, which wraps the body in a multipart/alternative message, connects,
 * authenticates when required and sends.
 */
using EnsureThat;
using MailKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Persistence;
using System.Net;
using System.Threading;
using RsResource = ZentaNor.LDService.SyncService.Properties.Resource;

namespace ZentaNor.LDService.SyncService.Dashboard
{
  public class SendEmailService : ISendEmailService
  {
    private readonly IServiceSettingsManager serviceSettingsManager;
    private readonly IEmailRenderer emailBodyRenderer;

    public SendEmailService([NotNull] IServiceSettingsManager serviceSettingsManager, [NotNull] IEmailRenderer emailBodyRenderer)
    {
      EnsureArg.IsNotNull(serviceSettingsManager);
      EnsureArg.IsNotNull(emailBodyRenderer);

      this.serviceSettingsManager = serviceSettingsManager;
      this.emailBodyRenderer = emailBodyRenderer;
    }

    public void SendExpirationNotificationEmail(int credentialsId, string hostName, string userName, bool isExpired, CancellationToken cancellationToken)
    {
      var url = GetDashboardUrl();
      // The expired or about-to-expire title resource is chosen by isExpired, and the host name is
      // passed to string.Format as its only argument.
      var bodyTitle = string.Format(isExpired ? RsResource.CredentialsIsInvalidOrExpiredEmailTitle : RsResource.CredentialsIsAboutToExpireEmailTitle, hostName);
      var model = new ExpiredEmailModel
      {
        Id = credentialsId,
        BodyTitle = bodyTitle,
        UserName = userName,
        Url = url
      };

      var smtpSettings = serviceSettingsManager.GetSmtp().ToDashboardModel();
      var body = emailBodyRenderer.GetExpireEmailBody(model);

      SendMessage(smtpSettings, RsResource.SendExpiredEmailJob_Mail_Subject, body, cancellationToken);
    }

    public void SendStatisticsEmail(ServiceStatisticsEmailModel statisticsEmailModel, CancellationToken cancellationToken)
    {
      // The Url is written onto the caller's model object, so the caller sees the dashboard link
      // after this call.
      statisticsEmailModel.Url = GetDashboardUrl();
      var smtp = serviceSettingsManager.GetSmtp().ToDashboardModel();

      var body = emailBodyRenderer.GetStatisticsEmailBody(statisticsEmailModel);
      // The HTML alternative is derived from the already rendered body, so the body must be
      // rendered first.
      var alternateHtml = emailBodyRenderer.GetStatisticsEmailHtmlBody(body);

      SendMessage(smtp, RsResource.SendStatisticsEmailJob_Mail_Subject, body, cancellationToken, alternateHtml);
    }

    public void SendTestEmail(SmtpSettingsModel smtpSettings, CancellationToken cancellationToken)
    {
      var body = emailBodyRenderer.GetSmtpTestEmailBody();

      SendMessage(smtpSettings, RsResource.SendTestEmailJob_Mail_Subject, body, cancellationToken);
    }
    
    private string GetDashboardUrl()
    {
      return DashboardUriHelper.GetDashboardLocalUri(serviceSettingsManager.GetDashboardUri());
    }


    /// <summary>
    /// The message is fully built before any network work, so a malformed From or To address makes
    /// MailboxAddress.Parse throw before a connection is opened.
    /// </summary>
    private static void SendMessage([NotNull] SmtpSettingsModel smtp, string subject, string body, CancellationToken cancellationToken, MimeEntity alternateHtml = null)
    {
      var message = new MimeMessage();
      message.From.Add(MailboxAddress.Parse(smtp.From));
      message.To.Add(MailboxAddress.Parse(smtp.To));
      message.Subject = subject;
      var builder = new MultipartAlternative();

      var bodyPart = new BodyBuilder {HtmlBody = body};

      builder.Add(bodyPart.ToMessageBody());
      // In multipart/alternative, mail clients prefer the last part they can show, so the
      // statistics alternative, when given, takes precedence over the body part added first.
      if (alternateHtml != null)
        builder.Add(alternateHtml);

      message.Body = builder;

      // Cancellation is checked once here before connecting; after that the token is only honoured
      // inside Connect, Authenticate and Send.
      cancellationToken.ThrowIfCancellationRequested();
      using (var client = new SmtpClient())
      {
        var secureSocketOptions = smtp.ConnectionSecurity.ToMailKitSecureSocketOptions();
        client.Connect(smtp.Server, smtp.Port, secureSocketOptions, cancellationToken);
        
        if (smtp.RequiresAuthentication)
        {
          // UseDefaultCredentials is consulted only when RequiresAuthentication is set; otherwise
          // UserName and Password go into a NetworkCredential.
          ICredentials credentials = smtp.UseDefaultCredentials ? CredentialCache.DefaultCredentials : (ICredentials) new NetworkCredential(smtp.UserName, smtp.Password);
          client.Authenticate(credentials, cancellationToken);
        }

        client.Send(message, cancellationToken);
      }
    }
  }
}
