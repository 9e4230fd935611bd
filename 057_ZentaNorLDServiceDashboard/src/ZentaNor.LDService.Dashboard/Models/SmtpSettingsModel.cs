/*
 * Holds SMTP settings, plus the page model that shows them together with the notification
 * schedule. When no settings are stored, the page model creates a new settings object, so the view
 * gets port 25 and empty fields instead of null.
 */
using System;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Dashboard.Helpers;

namespace ZentaNor.LDService.Dashboard.Models
{
    public class SmtpSettingsModel
    {
        public const int DefaultPort = 25;

        public string Server { get; set; }

        /// <summary>
        /// A new instance starts on port 25 unless something else assigns a different port.
        /// </summary>
        public int Port { get; set; } = DefaultPort;

        public SmtpSecureSocketOptions ConnectionSecurity { get; set; }

        public bool RequiresAuthentication { get; set; }

        public bool UseDefaultCredentials { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string From { get; set; }
        public string To { get; set; }
    }

    public class SmtpSettingsPageModel : BasePageModel
    {
        public SmtpSettingsPageModel(Services.IStorageService storageService, Services.ISettingsService settingsService)
           : base(storageService)
        {
            SmtpSettings = settingsService.GetSmtpSettings() ?? new SmtpSettingsModel();

            NotificationStartTime = settingsService.GetEmailNotificationStartTime();
            IsEmailNotificationsEnabled = settingsService.GetIsEmailNotificationsEnabled();
        }

        public SmtpSettingsModel SmtpSettings { get; }

        public TimeSpan NotificationStartTime { get; }

        public bool IsEmailNotificationsEnabled { get; }
    }
}
