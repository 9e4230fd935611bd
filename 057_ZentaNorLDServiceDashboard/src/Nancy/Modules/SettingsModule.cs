/*
 * Updates and removes dashboard cabinets and hands back one-shot result messages for the cabinets
 * settings page. Each handler checks the CSRF token first. It calls the storage service only when
 * model validation passed, then stores a ResultMessage in the session under
 * "CabinetsSettingsPageModel". GetResultMessage reads such a message and deletes it. The flex
 * store check throws ArgumentException on bad custom lists, and SetCabinet turns that into its
 * failure message.
 */
namespace ZentaNor.LDService.Dashboard.Modules
{
    using System.Linq;
    using Nancy;
    using Nancy.ModelBinding;
    using Nancy.Security;
    using ZentaNor.LDService.Common;

    public partial class SettingsModule : Nancy.NancyModule
    {
        private object SetCabinet(string cabinetId)
        {
            var result = false;
            string message;
            Helpers.ResultMessageTypeEnum messageType;

            try
            {
                // A CSRF failure returns the CSRF response straight away and sets no session
                // message. Any other exception falls through to the error message below.
                this.ValidateCsrfToken();

                if (this.ModelValidationResult.IsValid)
                {
                    var updateCabinetModel = this.Bind<ZentaNor.LDService.Common.Models.FilterModel>();

                    // Custom flex store ids are checked only when the cabinet uses its own filter.
                    // With the global filter, the bound model is passed on unchecked.
                    if (!Request.Form.UseGlobalFilter)
                    {
                        this.CheckCustomFlexStoreIdsAndThrowArgumentExceptionIfInvalid(updateCabinetModel);
                    }

                    // When the global storage location is used, null is passed instead of the form
                    // value. The string cast gives the dynamic form expression a static type.
                    var storageLocation = (string)(Request.Form.UseGlobalStorageLocation ? null : Request.Form.StorageLocation);
                    this.storageService.UpdateCabinet(cabinetId, Request.Form.UseGlobalStorageLocation, storageLocation, Request.Form.UseGlobalFilter, updateCabinetModel, this.UserName);

                    result = true;
                }
            }
            catch (CsrfValidationException)
            {
                return this.ResponseCsrfTokenNotValid();
            }
            catch (System.Exception e)
            {
                // Any exception, including ArgumentException from the flex store check, is only
                // logged at debug level. result stays false, so the user gets the cannot-update
                // message and is still redirected.
                this.logger.Debug(e, Properties.Resources.SettingsCabinetCannotUpdateSuccessfully);
            }

            message = result ? Properties.Resources.SettingsCabinetUpdatedSuccessfully : Properties.Resources.SettingsCabinetCannotUpdateSuccessfully;
            messageType = result ? Helpers.ResultMessageTypeEnum.success : Helpers.ResultMessageTypeEnum.error;

            this.Session["CabinetsSettingsPageModel"] = new Models.ResultMessage(result, messageType, message);

            // Redirects back to the cabinets page for this cabinet, where the session message can
            // be shown.
            return this.Response.AsRedirect($"/settings/cabinets?cabGuid={cabinetId}");
        }

        /// <summary>
        /// Only CSRF exceptions are caught here. An exception from the storage service leaves the
        /// method without setting a session message.
        /// </summary>
        private object RemoveCabinet(string cabinetId, bool removeContent)
        {
            try
            {
                this.ValidateCsrfToken();
            }
            catch (CsrfValidationException)
            {
                return this.ResponseCsrfTokenNotValid();
            }

            var result = false;

            if (this.ModelValidationResult.IsValid)
            {
                this.storageService.RemoveCabinet(cabinetId, removeContent, this.UserName);

                result = true;
            }

            string message = result ? Properties.Resources.SettingsCabinetRemovedSuccessfully : Properties.Resources.SettingsCabinetCannotRemoveSuccessfully;
            Helpers.ResultMessageTypeEnum messageType = result ? Helpers.ResultMessageTypeEnum.success : Helpers.ResultMessageTypeEnum.error;

            this.Session["CabinetsSettingsPageModel"] = new Models.ResultMessage(result, messageType, message);

            // Returns an empty body instead of a redirect. The session message waits for the next
            // page load.
            return string.Empty;
        }

        private static bool GetCheckBoxState(string fromFormString)
        {
            // Only "on", in any letter case, gives true. Null, empty or any other value, such as
            // "off", gives false.
            return string.Equals("on", fromFormString, System.StringComparison.InvariantCultureIgnoreCase);
        }

        private Models.ResultMessage GetResultMessage(string sessionKey)
        {
            // The as-cast yields null if the key is missing or holds another type.
            var message = this.Session[sessionKey] as Models.ResultMessage;

            // Deleting after reading means a message is shown at most once.
            this.Session.Delete(sessionKey);

            return message;
        }

        private void LogAuditAction(string eventType, string message)
        {
            // The user name comes from the request context, so this needs an authenticated user.
            this.auditLogger.LogAuditAction(this.Context.CurrentUser.UserName, eventType, message);
        }

        /// <summary>
        /// Returns normally when the filter is acceptable. Everything accepts any setting. Exclude
        /// or Include with NoFlexStores needs no list. Otherwise the matching custom list must be
        /// non-empty. For example, Include with an empty IncludeCustomFlexStores throws the "cannot
        /// be null or empty" exception.
        /// </summary>
        private void CheckCustomFlexStoreIdsAndThrowArgumentExceptionIfInvalid(Common.Models.FilterModel filter)
        {
            // all flex stores
            if (filter.FlexStoreLocation == Common.Enums.FlexStoreLocationOptions.Everything)
            {
                return;
            }

            // exclude custom flex stores, check
            if (filter.FlexStoreLocation == Common.Enums.FlexStoreLocationOptions.Exclude)
            {
                if (filter.ExcludeFlexStoreType == Common.Enums.FlexStoreOptions.NoFlexStores)
                {
                    return;
                }

                if (filter.ExcludeCustomFlexStores == null || filter.ExcludeCustomFlexStores.Length == 0)
                {
                    throw new System.ArgumentException("Excluded custom ndFlexStore list cannot be null or empty if selected type is \"Custom\"");
                }

                // Every id must match flexStoreIdRegex. One non-matching id among several is
                // enough to throw.
                if (!filter.ExcludeCustomFlexStores.All(this.flexStoreIdRegex.IsMatch))
                {
                    throw new System.ArgumentException("Invalid excluded ndFlexStore id.");
                }
            }

            // include custom flex stores, check
            if (filter.FlexStoreLocation == Common.Enums.FlexStoreLocationOptions.Include)
            {
                if (filter.IncludeFlexStoreType == Common.Enums.FlexStoreOptions.NoFlexStores)
                {
                    return;
                }

                if (filter.IncludeCustomFlexStores == null || filter.IncludeCustomFlexStores.Length == 0)
                {
                    throw new System.ArgumentException("Included custom ndFlexStore list cannot be null or empty if selected type is \"Custom\"");
                }

                if (!filter.IncludeCustomFlexStores.All(this.flexStoreIdRegex.IsMatch))
                {
                    throw new System.ArgumentException("Invalid included ndFlexStore id.");
                }
            }
        }
    }
}
