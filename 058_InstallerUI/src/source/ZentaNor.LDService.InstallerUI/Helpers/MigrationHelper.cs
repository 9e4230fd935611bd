/*
 * Upgrades an SMTP settings object by reading the stored Smtp setting's raw JSON from the storage
 * database and mapping its EnableSsl flag to ConnectionSecurity. A true flag gives
 * SmtpSecureSocketOptions.Auto, and a false flag gives the enum's default value. A missing setting
 * or a missing flag leaves the model's existing ConnectionSecurity untouched.
 */
namespace ZentaNor.LDService.InstallerUI.Helpers
{
    using System;
    using Newtonsoft.Json.Linq;
    using ZentaNor.LDService.Common.Enums;
    using ZentaNor.LDService.Persistence.LdServiceStorageContext;
    using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;

    public static class MigrationHelper
    {
        #region Constants

        private const string EnableSslProperty = "EnableSsl";

        #endregion

        #region Values

        [Obsolete("Must be used only for migration to 1.7 SMTP model.")]
        public static Smtp UpdateSmtpModelTo17(Smtp smtpModel)
        {
            // Null input returns null without touching the database.
            if(smtpModel == null)
            {
                return null;
            }

            if(TryGetSmtpConnectionOptions(out var options))
            {
                smtpModel.ConnectionSecurity = options;
            }

            return smtpModel;
        }

        #endregion

        #region Private Members

        private static bool TryGetSmtpConnectionOptions(out SmtpSecureSocketOptions options)
        {
            options = default(SmtpSecureSocketOptions);

            string serializedSmtp = null;
            using(var context = new LdServiceStorageDbContext())
            {
                serializedSmtp = context.ServiceSettings.Find("Smtp")?.Value;
            }

            if(serializedSmtp == null)
            {
                return false;
            }

            // JObject.Parse throws on malformed JSON, and ToObject<bool> throws on a value that
            // cannot convert; either exception propagates to the caller.
            var parsedSmtp = JObject.Parse(serializedSmtp);
            if (!parsedSmtp.TryGetValue(EnableSslProperty, out var enableSslPropertyValue))
            {
                return false;
            }

            if(enableSslPropertyValue.ToObject<bool>())
            {
                options = SmtpSecureSocketOptions.Auto;
            }

            return true;
        }

        #endregion
    }
}
