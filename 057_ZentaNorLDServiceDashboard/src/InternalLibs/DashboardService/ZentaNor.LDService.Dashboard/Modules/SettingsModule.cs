/*
 * Handles the SMTP settings page and the scheduled-time form fields of the settings module. The
 * schedule helpers parse a time from the form and save it only when it differs from the stored
 * value, returning whether they saved. Saving SMTP settings checks the CSRF token, writes the
 * settings, enqueues email notification jobs, stores a result message in the session and redirects
 * to the page, whose display reads that message back.
 */
using System;
using Nancy;
using Nancy.ModelBinding;
using Nancy.Security;
using ZentaNor.LDService.Dashboard.Helpers;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Properties;

namespace ZentaNor.LDService.Dashboard.Modules {
	public partial class SettingsModule : NancyModule {
		/// <summary>
		/// Returns true only when the field parses and differs from the stored time. For example,
		/// "02:30" against a stored 02:30 returns false and saves nothing, and unparseable text
		/// also returns false.
		/// </summary>
		private bool SetSyncUsersAndGroupsStartTimeFromFormParameter() {
			if (TimeSpan.TryParse(Request.Form.SyncUsersAndGroupsStartTime, out TimeSpan time)) {
				if (!settingsService.GetSyncUsersAndGroupsStartTime().Equals(time)) {
					settingsService.SetSyncUsersAndGroupsStartTime(time, UserName);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Uses the same parse, compare and save rule as the sync start time, applied to log
		/// cleaning.
		/// </summary>
		private bool SetLogCleaningStartTimeFromFormParameter()
		{
			if (TimeSpan.TryParse(Request.Form.LogsCleaningScheduleTime, out TimeSpan time))
			{
				if (!settingsService.GetLogsCleaningScheduleTime().Equals(time))
				{
					settingsService.SetLogsCleaningScheduleTime(time, UserName);
					return true;
				}
			}
			
			return false;
		}

		private bool SetSyncSessionsCleaningStartTimeFromFormParameter()
		{
			if (TimeSpan.TryParse(Request.Form.SyncSessionsCleaningScheduleTime, out TimeSpan time))
			{
				if (!settingsService.GetSyncSessionsCleaningScheduleTime().Equals(time))
				{
					settingsService.SetSyncSessionsCleaningScheduleTime(time, UserName);
					return true;
				}
			}

			return false;
		}

		private object ShowSmtpSettings() {
			ViewBag.ResultMessage = GetResultMessage(nameof(SmtpSettingsPageModel));
			var model = new SmtpSettingsPageModel(storageService, settingsService);
			LogAuditAction(Resources.Audit_AccessSmtpConfigurationPageKey, Resources.Audit_AccessSmtpConfigurationPage);
			return View["SmtpSettings.cshtml", model];
		}

		private object SetSmtpSettings() {
			try {
				this.ValidateCsrfToken();
			} catch (CsrfValidationException) {
				return ResponseCsrfTokenNotValid();
			}

			bool success = false;
			// When validation fails, nothing is saved, no jobs are enqueued and the error message
			// is stored for the redirected page.
			if (ModelValidationResult.IsValid) {
				var emailNotificationEnabled = GetCheckBoxState(Request.Form.EnableEmailNotification);
				settingsService.SetEmailNotifications(emailNotificationEnabled, UserName);
				var portInRange = 65535 >= Request.Form.Port;
				var settings = GetSmtpSettingsFromForm();
				// The SMTP settings and the start time are saved only when notifications are
				// enabled or the posted port is at most 65535.
				if (emailNotificationEnabled || portInRange) {
					settingsService.SetSmtpSettings(settings, UserName);
					SetEmailNotificationStartTimeFromFormParameter();		
				}

				jobServerService.EnqueueEmailNotificationsJobs();
				success = true;
			}

			string message = success ? Resources.SettingsModule_SmtpSettingsUpdated : Resources.CannotUpdateSmtpSettings;
			var resultType = success ? ResultMessageTypeEnum.Success : ResultMessageTypeEnum.Error;
			Session[nameof(SmtpSettingsPageModel)] = new ResultMessage(success, resultType, message);
			return Response.AsRedirect("/settings/smtpsettings");
		}

		private object SendTestEmail() {
			if (ModelValidationResult.IsValid) {
				// Tests the submitted settings without saving them.
				var resultMessage = SendTest(GetSmtpSettingsFromForm());
				LogAuditAction(Resources.Audit_SendTestEmailKey, Resources.Audit_SendTestEmail);
				return Response.AsJson(resultMessage);
			}
			return Response.AsJson(new ResultMessage(false, ResultMessageTypeEnum.Failed, Resources.SettingsModule_SMTP_Incorrect_Input_Data));
		}

		private SmtpSettingsModel GetSmtpSettingsFromForm() {
			var model = this.Bind<SmtpSettingsModel>();
			// A blank password with a user name equal to the stored one reuses the stored
			// password, so the form need not send it again. A different or empty user name keeps
			// the blank password.
			if (string.IsNullOrEmpty(model.Password)) {
				SmtpSettingsModel settings = settingsService.GetSmtpSettings();
				if (!string.IsNullOrEmpty(model.UserName)) {
					if (model.UserName.Equals(settings?.UserName))
					{
						model.Password = settings?.Password ?? string.Empty;
					}
				}
			}

			return model;
		}
	}
}
