/*
 * Handles the settings actions for stored credentials, administrator access and global filtering
 * in a Nancy module. Each handler that changes state first validates the CSRF token and returns
 * the module's not-valid response if that fails. It then calls a service, passing the current
 * UserName as the acting user, and stores a ResultMessage in the session under a page-specific
 * key. The show handlers fetch the message stored under the same key through GetResultMessage, so
 * the outcome of a POST appears on the next page render. Exceptions from the credentials and
 * global filter services are caught and logged, and become a failed message rather than an error
 * response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nancy;
using Nancy.ModelBinding;
using ZentaNor.LDService.Dashboard.Helpers;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Properties;
using ZentaNor.LDService.Dashboard.Services.Adapters;
using ZentaNor.LDService.Common.Extensions;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Common.Security;
using NLog;
using Nancy.Security;
using ZentaNor.LDService.Common;

namespace ZentaNor.LDService.Dashboard.Modules
{
    #region "Usings"
    #endregion
    public partial class SettingsModule : NancyModule
    {
        #region "Private Methods"
        /// <summary>
        /// Adds a credential from the posted Name, Host and Code fields. The outcome reaches the
        /// user only through the session message, which the ndauthentication page reads after the
        /// redirect.
        /// </summary>
        private object AddCredentials()
        {
            try
            {
                // Check that csrf is valid
                this.ValidateCsrfToken();
            }
            catch (CsrfValidationException)
            {
                return ResponseCsrfTokenNotValid();
            }

            // Stays false when model validation fails or the service throws, so both cases produce
            // the same failure message.
            var added = false;

            if (ModelValidationResult.IsValid)
            {
                try
                {
                    credentialsService.AddCredentials(Request.Form.Name,
                        Request.Form.Host, Request.Form.Code, UserName);
                    added = true;
                }
                catch (Exception ex)
                {
                    // The host is the format argument, so the log entry identifies which
                    // credential could not be added.
                    logger.Error(ex, Resources.Settings_CannotAddCredentials, Request.Form.Host.ToString());
                }
            }

            var resultMessage = added ? Resources.SettingsCredentialsAddedSuccessfully : Resources.SettingsCredentialsFailedToAdd;
            var resultMessageType = added ? ResultMessageTypeEnum.Successful : ResultMessageTypeEnum.Failed;
            // The add, change and remove handlers all write to this key, so the latest action's
            // message replaces any earlier one.
            Session["CredentialsPageModel"] = new ResultMessage(added, resultMessageType, resultMessage);

            return Response.AsRedirect("/settings/ndauthentication");
        }

        /// <summary>
        /// Only the Code field is replaced; the id selects which stored credential changes.
        /// </summary>
        private object ChangeCredentials(int id)
        {
            try
            {
                // Check that csrf is valid
                this.ValidateCsrfToken();
            }
            catch (CsrfValidationException)
            {
                return ResponseCsrfTokenNotValid();
            }

            var changed = false;

            if (ModelValidationResult.IsValid)
            {
                try
                {
                    credentialsService.ChangeCredentials(id, Request.Form.Code, UserName);
                    changed = true;
                }
                catch (Exception ex)
                {
                    logger.Error(ex, Resources.Settings_CannotChangeCredentials, id);
                    ViewBag.AddCredentialsError = string.Format(Resources.Settings_CannotChangeCredentials, id);
                }
            }

            // The failure text has the id formatted in. For example, id 7 yields the
            // Settings_CannotChangeCredentials text with 7 inserted.
            var resultMessage = changed ? Resources.SettingsCredentialsCahngedSuccessfully : string.Format(Resources.Settings_CannotChangeCredentials, id);
            var resultMessageType = changed ? ResultMessageTypeEnum.Successful : ResultMessageTypeEnum.Failed;
            Session["CredentialsPageModel"] = new ResultMessage(changed, resultMessageType, resultMessage);

            return Response.AsRedirect("/settings/ndauthentication");
        }

        /// <summary>
        /// The removeContent flag is passed through to the service unchanged. Unlike add and
        /// change, this handler returns the message text instead of redirecting, and it still
        /// stores the message in the session.
        /// </summary>
        private object RemoveCredentials(int id, bool removeContent)
        {
            try
            {
                // Check that csrf is valid
                this.ValidateCsrfToken();
            }
            catch (CsrfValidationException)
            {
                return ResponseCsrfTokenNotValid();
            }

            var removed = false;

            if (ModelValidationResult.IsValid)
            {
                try
                {
                    credentialsService.RemoveCredentials(id, removeContent, UserName);
                    removed = true;
                }
                catch (Exception ex)
                {
                    // The message is formatted with the id before logging, so the entry carries
                    // the credential number.
                    logger.Debug(ex, string.Format(Resources.Settings_CannotRemoveCredentials, id));
                }
            }

            var resultMessage = removed ? Resources.SettingsCredentialsRemovedSuccessfully : string.Format(Resources.Settings_CannotRemoveCredentials, id);
            var resultMessageType = removed ? ResultMessageTypeEnum.Successful : ResultMessageTypeEnum.Failed;
            Session["CredentialsPageModel"] = new ResultMessage(removed, resultMessageType, resultMessage);

            // Returns the text on both success and failure, so the caller cannot tell the outcome
            // from the response type alone.
            return resultMessage;
        }

        private object ShowServiceAccess()
        {
            // Picks up any message that AddServiceAccess or RemoveServiceAccess stored under this
            // key.
            ViewBag.ResultMessage = GetResultMessage("ServiceAccessPageModel");
            var model = new ServiceAccessPageModel(userIdentityService, storageService) { CurrentUserName = Context.CurrentUser.UserName };
            // An audit entry is written each time this page is shown.
            LogAuditAction(Resources.Audit_AccessAdministratorAccessPageKey, Resources.Audit_AccessAdministratorAccessPage);

            return View["AdministratorAccess.cshtml", model];
        }

        private object AddServiceAccess()
        {
            try
            {
                // Check that csrf is valid
                this.ValidateCsrfToken();
            }
            catch (CsrfValidationException)
            {
                return ResponseCsrfTokenNotValid();
            }

            string userName = Request.Form.Name;

            // The name is checked before anything is stored. On failure, a failed ResultMessage is
            // returned directly and the session is not touched, so a message stored earlier stays
            // in place.
            if (!ActiveDirectoryHelper.CheckUserAndDomain(userName))
            {
                return new ResultMessage(false, ResultMessageTypeEnum.Failed, Resources.SettingsModule_Fail_Add_Access_User_Message);
            }

            // If the posted value names no IdentityTypes member, Enum.Parse throws, and this
            // method has no catch for it.
            var identityType = (IdentityTypes) Enum.Parse(typeof (IdentityTypes), Request.Form.IdentityType);
            // Every user added here receives both AdminClaim and ViewClaim.
            userIdentityService.AddServiceUser(userName, identityType, new List<string>{"AdminClaim", "ViewClaim"}, UserName);
            var resultMessage = new ResultMessage(true, ResultMessageTypeEnum.Successful, String.Format(Resources.SettingsUserAccessAddedSuccessfully, identityType, userName));
            // The same message is stored for the next page load and also returned to the caller.
            Session["ServiceAccessPageModel"] = resultMessage;

            return resultMessage;
        }

        private object RemoveServiceAccess(int id)
        {
            try
            {
                // Check that csrf is valid
                this.ValidateCsrfToken();
            }
            catch (CsrfValidationException)
            {
                return ResponseCsrfTokenNotValid();
            }

            // Returns the removed user's model, or null when no user or group has this id.
            ServiceUserModel serviceUserModel = userIdentityService.RemoveServiceUser(id, UserName);

            if (serviceUserModel == null)
            {
                Session["ServiceAccessPageModel"] = new ResultMessage(false, ResultMessageTypeEnum.Warning, string.Format(Resources.SettingsModule_CannotFindUserOrGroupWithId, id));
                // Both branches return an empty string; the outcome is reported only through the
                // session message.
                return string.Empty;
            }

            // The success text is built from the removed entry's IdentityType and Name, which are
            // read from the returned model.
            Session["ServiceAccessPageModel"] = new ResultMessage(true, ResultMessageTypeEnum.Successful, String.Format(Resources.SettingsUserAccessRemovedSuccessfully, serviceUserModel.IdentityType, serviceUserModel.Name));
            return string.Empty;
        }

        #region "Global filtering functions"
        /// <summary>
        /// Shows global filter settings
        /// </summary>
        private object ShowGlobalFilter()
        {
            ViewBag.ResultMessage = GetResultMessage("GlobalFilterPageModel");
            var model = new GlobalFilterPageModel(storageService, settingsService);

            LogAuditAction(Resources.Audit_AccessGlobalFilteringPageKey, Resources.Audit_AccessGlobalFilteringPage);

            return View["GlobalFiltering.cshtml", model];
        }

        /// <summary>
        /// Saves changes in global filters
        /// </summary>
        private object SetGlobalFilters()
        {
            // Becomes true only after SetGlobalFilter returns without an exception.
            var changed = false;

            // The CSRF check is inside the same try as the save. Because the
            // CsrfValidationException catch comes first, a bad token returns the not-valid
            // response and is not logged as a save failure.
            try
            {
                // Check that csrf is valid
                this.ValidateCsrfToken();

                if (ModelValidationResult.IsValid)
                {
                    // Reads the posted form into a FilterModel candidate; this object is never
                    // saved directly.
                    var candidateFilter = this.Bind<FilterModel>();
                    // An invalid id here throws an ArgumentException, which the general catch
                    // turns into the failure message before anything is saved.
                    CheckCustomFlexStoreIdsAndThrowArgumentExceptionIfInvalid(candidateFilter);

                    // The stored filter is loaded and updated in place, so any field that
                    // UpdateFromCandidateFilter does not copy keeps its saved value.
                    var currentFilter = settingsService.GetGlobalFilter();

                    // user can update from candidate filter only properties that are not hidden for him
                    currentFilter.UpdateFromCandidateFilter(candidateFilter);
                    settingsService.SetGlobalFilter(currentFilter, UserName);

                    changed = true;
                }
            }
            catch (CsrfValidationException)
            {
                return ResponseCsrfTokenNotValid();
            }
            catch (Exception ex)
            {
                // Any other exception from binding, the id check, loading or saving lands here and
                // leaves changed false.
                logger.Debug(ex, Resources.CannotSaveGlobalFiltering);
            }

            var resultMessage = changed ? Resources.GlobalFilteringIsSaved : Resources.CannotSaveGlobalFiltering;
            var resultMessageType = changed ? ResultMessageTypeEnum.Successful : ResultMessageTypeEnum.Failed;
            // ShowGlobalFilter reads this message back after the redirect below.
            Session["GlobalFilterPageModel"] = new ResultMessage(changed, resultMessageType, resultMessage);

            // it's better to call settings page via redirect then pass a model with settings page instance on this page
            return Response.AsRedirect("/settings/globalfiltering");
        }
        #endregion
        #endregion
    }
    #region "Usings"
    #endregion
}
