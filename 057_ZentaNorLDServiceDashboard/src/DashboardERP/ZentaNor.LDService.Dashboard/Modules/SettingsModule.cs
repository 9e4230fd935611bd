/*
 * Adds a cabinet for a credential from a form post. After a CSRF check, it reads the form fields
 * and binds a filter, then validates and stores the cabinet and forces a sync of it. The outcome
 * goes to the session as a ResultMessage and is returned as HTML-encoded text. A CSRF failure
 * returns a 403 instead.
 */
using Nancy;
using Nancy.ModelBinding;
using Nancy.Security;
using NLog;
using ZentaNor.LDService.Common.Exceptions;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Dashboard.Helpers;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Properties;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Dashboard.Services.Adapters;
using System;
using System.Net;

namespace ZentaNor.LDService.Dashboard.Modules
{
public partial class SettingsModule : NancyModule
{
private object AddCabinet(int credentialId)
{
    var success = false;
    var failureDescription = string.Empty;

    dynamic message;
    var type = ResultMessageTypeEnum.Failure;

    // When model validation fails, nothing is attempted and the failure message carries an empty
    // description.
    if (ModelValidationResult.IsValid)
    {
        try
        {
            this.ValidateCsrfToken();

            string cabinet = Request.Form.Cabinet;
            bool useGlobalStorageLocation = Request.Form.UseGlobalStorageLocation;
            string storageLocation = Request.Form.StorageLocation;
            bool useGlobalFilter = Request.Form.UseGlobalFilter;

            var filter = this.Bind<FilterModel>();

            if (useGlobalFilter)
            {
                // The bound filter is discarded, but the default filter still passes the same
                // custom-ID check below.
                filter = FilterModel.Default;
            }

            CheckCustomFlexStoreIdsAndThrowArgumentExceptionIfInvalid(filter);

            // With no document or email content synced, any age cut-off is cleared rather than
            // stored.
            if (!filter.IncludeDocumentContent && !filter.IncludeEmailContent)
            {
                filter.DoNotSyncOlder = false;
                filter.FilteringDateUtc = null;
            }

            storageService.AddCabinet(credentialId, cabinet, useGlobalStorageLocation, storageLocation, useGlobalFilter, filter, UserName);

            // Reached only if storing succeeded, so a failed add never triggers synchronization.
            serviceMonitor.ForceSynchronization(cabinet);

            success = true;
        }
        catch (CsrfValidationException)
        {
            // Returns before the session is written, so no result message is recorded for a bad
            // token.
            return ResponseCsrfTokenNotValid();
        }
        catch (InsufficientRightsException exception)
        {
            failureDescription = string.Format(Resources.TheUserWithIdIsNotACabinetAdministrator, credentialId);

            logger.Debug(exception,
                string.Format(Resources.CannotAddCabinetWithId, Request.Form.Cabinet, failureDescription));
        }
        catch (RepositoryDisabledForSynchronizationException exception)
        {
            failureDescription = exception.Message;

            logger.Debug(exception,
                string.Format(Resources.CannotAddCabinetWithId, Request.Form.Cabinet, failureDescription));
        }
        catch (Exception exception)
        {
            // Other errors leave failureDescription empty, so the user sees no cause.
            logger.Debug(exception,
                string.Format(Resources.CannotAddCabinetWithId, Request.Form.Cabinet, failureDescription));
        }
    }

    message = success ? Resources.SettingsCabinetAddedSuccessfully : string.Format(Resources.CannotAddCabinetWithId, Request.Form.Cabinet, failureDescription);

    type = success ? ResultMessageTypeEnum.Success : ResultMessageTypeEnum.Failure;

    Session["CredentialsPageModel"] = new ResultMessage(success, type, message);

    // The message may include the form's cabinet value, so it is encoded before being returned.
    return WebUtility.HtmlEncode((string)message);
}

private object ResponseCsrfTokenNotValid()
{
    // Answers with plain text and status 403.
    return Response.AsText(ZentaNor.LDService.Dashboard.Properties.Resources.CsrfTokenNotValid).WithStatusCode(403);
}
}
}
