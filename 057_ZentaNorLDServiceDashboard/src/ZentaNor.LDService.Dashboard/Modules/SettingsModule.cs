/*
 * Serves the network proxy and storage location settings pages in a post-redirect-get cycle. Each
 * Show method builds its page model, logs an audit entry and renders a view. Each Set method
 * checks the CSRF token, saves through a service and stores a ResultMessage in Session. It then
 * redirects to its Show page, which reads that message back by the same session key.
 */
using System;
using MimeKit;
using Nancy;
using Nancy.ModelBinding;
using Nancy.Security;
using ZentaNor.LDService.Dashboard.Helpers;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Properties;
using ZentaNor.LDService.Dashboard.Services.Adapters;
using NLog;

namespace ZentaNor.LDService.Dashboard.Modules {
	/// <summary>
	/// Settings web-application module
	/// </summary>
	public partial class SettingsModule : NancyModule {
		private object ShowNetwork() {
			// The key must match the one SetNetwork writes, or the save outcome is not shown after
			// the redirect.
			ViewBag.ResultMessage = GetResultMessage("NetworkPageModel");

			var proxySettings = proxyService.GetProxySettings();
			var model = new NetworkPageModel(storageService, proxySettings);

			LogAuditAction(Resources.Audit_AccessNetworkConfigurationPageKey, Resources.Audit_AccessNetworkConfigurationPage);

			return View["Network.cshtml", model];
		}

		private object SetNetwork() {
			var result = false;
			try {
				// A failed CSRF check returns straight away, with no session message and no
				// redirect.
				this.ValidateCsrfToken();

				// If model validation fails, result stays false and the error message is shown.
				if (ModelValidationResult.IsValid) {
					var proxySettings = this.Bind<ZentaNor.LDService.Common.Models.ProxyModel>();
					result = proxyService.SetProxySettings(proxySettings, UserName);
				}
			}catch (CsrfValidationException) {
				return ResponseCsrfTokenNotValid();
			}catch (Exception ex) {
				logger.Debug(ex, Resources.CannotSaveProxySettings);
			}

			var messageText = result ? Resources.ProxySettingsAreSaved : Resources.CannotSaveProxySettings;
			var messageType = result ? ResultMessageTypeEnum.Success : ResultMessageTypeEnum.Error;
			Session["NetworkPageModel"] = new ResultMessage(result, messageType, messageText);

			return Response.AsRedirect("/settings/network");
		}

		/// <summary>
		/// Gets the show storage location.
		/// </summary>
		private object ShowStorageLocation() {
			ViewBag.ResultMessage = GetResultMessage("StorageLocationPageModel");

			var model = new StorageLocationPageModel(settingsService, storageService);

			LogAuditAction(Resources.Audit_AccessGlobalStorageLocationPageKey,
				Resources.Audit_AccessGlobalStorageLocationPage);

			return View["StorageLocationPage.cshtml", model];
		}

		/// <summary>
		/// Sets the storage location filter
		/// </summary>
		/// <returns>Nancy response</returns>
		private object SetStorageLocation() {
			var result = false;
			// Read before the try so both the log call and the failure message can include the
			// submitted value.
			string storageLocation = Request.Form.StorageLocation;
			try {
				this.ValidateCsrfToken();

				if (ModelValidationResult.IsValid) {
					settingsService.SetStorageLocation(storageLocation, UserName);
					// Success is assumed unless SetStorageLocation throws.
					result = true;
				}
			} catch (CsrfValidationException) {
				return ResponseCsrfTokenNotValid();
			} catch (Exception ex) {
				logger.Debug(ex, Resources.SettingsModule_StorageLocation_DidNotSet, storageLocation);
			}
			var messageText = result ? Resources.SettingsModule_StorageLocation_WasSet : string.Format(Resources.SettingsModule_StorageLocation_DidNotSet, storageLocation);
			var messageType = result ? ResultMessageTypeEnum.Success : ResultMessageTypeEnum.Error;
			Session["StorageLocationPageModel"] = new ResultMessage(result, messageType, messageText);

			return Response.AsRedirect("/settings/storagelocation");
		}
	}
}
