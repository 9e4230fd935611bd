/*
 * Serves the dashboard's settings pages as part of a Nancy module: the log retention page and its
 * save handler, the cabinets page, a check that stores the email notification start time, and an
 * SMTP test send. Reads and writes go through settingsService, with UserName passed on each write.
 * Job scheduling goes through jobServerService. The save handler stores its ResultMessage in
 * Session under "LogRetentionPageModel" and redirects. The display handler then reads that message
 * back by the same key through GetResultMessage, so the two key strings must stay equal.
 */
using System;
using System.Threading;
using Nancy;
using Nancy.Responses.Negotiation;
using Nancy.Security;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Properties;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Dashboard.Services.Adapters;
using ZentaNor.LDService.Dashboard.Helpers;
using NLog;

namespace ZentaNor.LDService.Dashboard.Modules
{
    public partial class SettingsModule : NancyModule
    {
        /// <summary>
        /// Writes only when the form value parses as a TimeSpan and differs from the stored time;
        /// for example "08:30" parses to 8h30m. Unparsable input is ignored without any error.
        /// </summary>
        private void SetEmailNotificationStartTimeFromFormParameter()
        {
            var isSuccess = TimeSpan.TryParse(Request.Form.NotificationStartTime, out TimeSpan time);
            var currentSettingsTime = settingsService.GetEmailNotificationStartTime();

            if (isSuccess && !currentSettingsTime.Equals(time))
            {
                settingsService.SetEmailNotificationStartTime(time, UserName);
            }
        }

        /// <summary>
        /// Any exception from the send becomes a failed ResultMessage and is logged only at Debug
        /// level. CancellationToken.None means the send cannot be cancelled from here.
        /// </summary>
        private ResultMessage SendTest(SmtpSettingsModel smtpSettings)
        {
            try
            {
                emailService.SendTestEmail(smtpSettings, CancellationToken.None);
                return new ResultMessage(true, ResultMessageTypeEnum.Successful, Resources.SettingsModule_SMTP_Test_Success_Message);
            }
            catch(Exception ex)
            {
                logger.Debug(ex, Resources.SettingsModule_SMTP_Test_Fail_Exception_Message);
                return new ResultMessage(false, ResultMessageTypeEnum.Failed, Resources.SettingsModule_SMTP_Test_Fail_Message);
            }
        }

        /// <summary>
        /// Fills the page from the currently stored values, with period and amount for both logs
        /// and sync sessions.
        /// </summary>
        private object ShowLogRetention()
        {
            ViewBag.ResultMessage = GetResultMessage("LogRetentionPageModel");

            var logsRetentionPolicy = settingsService.GetLogsRetentionPolicy();
            var syncSessionsRetentionPolicy = settingsService.GetSyncSessionsRetentionPolicy();

            var model = new LogRetentionPageModel(storageService)
            {
                LogsRetentionPeriod = logsRetentionPolicy.Period,
                LogsRetentionAmount = logsRetentionPolicy.Amount,
                SyncSessionsRetentionPeriod = syncSessionsRetentionPolicy.Period,
                SyncSessionsRetentionAmount = syncSessionsRetentionPolicy.Amount,
                EnableLogsRetention = settingsService.GetLogsRetentionEnabled(),
                LogsCleaningScheduleTime = settingsService.GetLogsCleaningScheduleTime(),
                SyncSessionsCleaningScheduleTime = settingsService.GetSyncSessionsCleaningScheduleTime()
            };

            // An audit entry is written every time the page is shown.
            LogAuditAction(Resources.Audit_AccessLogRetentionPolicyPageKey, Resources.Audit_AccessLogRetentionPolicyPage);

            return View["LogRetention.cshtml", model];
        }

        private object SetLogRetention()
        {
            // The token is checked before anything else, so an invalid token returns early and no
            // setting is written.
            try
            {
                // Check that csrf is valid
                this.ValidateCsrfToken();
            }
            catch (CsrfValidationException)
            {
                return ResponseCsrfTokenNotValid();
            }

            var isSuccess = false;

            // On a failed model validation nothing is saved, and isSuccess stays false, which
            // yields the failure message.
            if (ModelValidationResult.IsValid)
            {
                bool enableLogsRetention = GetCheckBoxState(Request.Form.EnableLogsRetention);
                // The enable flag is saved even when it is off. In that case the form's logs
                // policy and cleaning time are neither read nor saved.
                settingsService.SetLogsRetention(enableLogsRetention, UserName);

                if (enableLogsRetention)
                {
                    var currentLogRetentionPolicy = settingsService.GetLogsRetentionPolicy();
                    var newLogRetentionPolicy = new RetentionPolicy
                    {
                        Amount = Request.Form.LogsRetentionAmount,
                        Period = Request.Form.LogsRetentionPeriod
                    };
                    // The policy is saved only when amount or period changed, so unchanged values
                    // are not rewritten.
                    if (currentLogRetentionPolicy.Amount != newLogRetentionPolicy.Amount ||
                        currentLogRetentionPolicy.Period != newLogRetentionPolicy.Period)
                    {
                        settingsService.SetLogsRetentionPolicy(newLogRetentionPolicy, UserName);
                    }

                    // The logs retention job is enqueued or removed only when the cleaning-time
                    // helper returns true.
                    if (SetLogCleaningStartTimeFromFormParameter())
                    {
                        jobServerService.EnqueueOrRemoveServiceLogsRetentionJob();
                    }
                }

                // Sync session retention is handled whatever the logs enable flag is.
                var currentSyncSessionsRetentionPolicy = settingsService.GetSyncSessionsRetentionPolicy();
                var syncSessionsRetentionPolicy = new RetentionPolicy
                {
                    Amount = Request.Form.SyncSessionsRetentionAmount,
                    Period = Request.Form.SyncSessionsRetentionPeriod
                };
                if (currentSyncSessionsRetentionPolicy.Amount != syncSessionsRetentionPolicy.Amount ||
                    currentSyncSessionsRetentionPolicy.Period != syncSessionsRetentionPolicy.Period)
                {
                    settingsService.SetSyncSessionsRetentionPolicy(syncSessionsRetentionPolicy, UserName);
                }

                if (SetSyncSessionsCleaningStartTimeFromFormParameter())
                {
                    jobServerService.EnqueueServiceSyncSessionsRetentionJob();
                }

                isSuccess = true;
            }

            var message = isSuccess ? Resources.SettingsModule_LogRetentionPolicyUpdated : Resources.CannotUpdateLogRetentionPolicy;
            var type = isSuccess ? ResultMessageTypeEnum.Successful : ResultMessageTypeEnum.Failed;
            // The outcome survives the redirect through the session.
            Session["LogRetentionPageModel"] = new ResultMessage(isSuccess, type, message);

            // Redirecting after the POST means a browser refresh shows the page again instead of
            // resubmitting the form.
            return Response.AsRedirect("/settings/logretention");
        }

        private object ShowCabinets()
        {
            ViewBag.ResultMessage = GetResultMessage("CabinetsSettingsPageModel");

            // cabGuid is optional, and selectedCabinet stays null when the query has no such
            // parameter.
            string selectedCabinet = null;
            if (Request.Query["cabGuid"].HasValue)
            {
                selectedCabinet = Request.Query["cabGuid"].Value;
            }
            // The model gets every cabinet from storage together with the selected GUID, which may
            // be null.
            var model = new CabinetsSettingsPageModel(storageService.GetCabinets(), selectedCabinet);

            LogAuditAction(Resources.Audit_AccessCabinetsSettingsPageKey, Resources.Audit_AccessCabinetsSettingsPage);
            return View["Cabinets.cshtml", model];
        }
    }
}
