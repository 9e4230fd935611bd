/*
 * Serves the authenticated dashboard pages under /settings through Nancy, sending each GET, POST
 * and DELETE route to a handler that reads or changes settings through the injected service
 * adapters. The constructor stores the adapters, takes the dashboard and audit loggers from the
 * provider, and then registers the routes. The credentials page builds its model from credentials,
 * hosts and storage cabinets and logs an audit action before it renders. A JSON endpoint lists the
 * cabinets reported for a credential that are not yet recorded for it, grouped by repository.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Text.RegularExpressions;
using EnsureThat;
using Nancy;
using Nancy.Extensions;
using Nancy.ModelBinding;
using Nancy.Responses;
using Nancy.Security;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Properties;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Dashboard.Services.Adapters;
using NLog;


namespace ZentaNor.LDService.Dashboard.Modules
{
    public partial class SettingsModule : NancyModule
    {
        private readonly ICredentialsServiceAdapter credentialsService;
        private readonly IStorageServiceAdapter storageService;
        private readonly ISettingsServiceAdapter settingsService;
        private readonly IUserIdentityServiceAdapter userIdentityService;
        private readonly IServiceMonitor serviceMonitor;
        private readonly IJobServerService jobServerService;
        private readonly ILogger logger;
        private readonly ILogger auditLogger;
        private readonly ISendEmailService emailService;
        private readonly IProxyServiceAdapter proxyService;


        public SettingsModule(
            ICredentialsServiceAdapter credentialsService,
            IStorageServiceAdapter storageService,
            ISettingsServiceAdapter settingsService,
            IUserIdentityServiceAdapter userIdentityService,
            IServiceMonitor serviceMonitor,
            IJobServerService jobServerService,
            ISendEmailService emailService,
            IProxyServiceAdapter proxyService,
            ILoggerProvider loggerProvider)
            : base("/settings")
        {
            // These checks are added before any route is registered, so every route in this module
            // rejects requests that are unauthenticated or that lack ViewClaim.
            this.RequiresAuthentication();
            this.RequiresClaims(new[] { "ViewClaim" });

            this.credentialsService = credentialsService;
            this.storageService = storageService;
            this.settingsService = settingsService;
            this.userIdentityService = userIdentityService;
            this.serviceMonitor = serviceMonitor;
            this.jobServerService = jobServerService;
            this.emailService = emailService;
            this.proxyService = proxyService;
            // Two separate loggers are kept: logger takes the provider's Dashboard logger and
            // auditLogger its Audit logger.
            logger = loggerProvider.Dashboard;
            auditLogger = loggerProvider.Audit;

            // The module root shows the same credentials page as /ndauthentication.
            Get["/"] = _ => ShowCredentials();

            Get["/ndauthentication"] = _ => ShowCredentials();
            Post["/ndauthentication"] = _ => AddCredentials();
            Post["/ndauthentication/{id}"] = parameters => ChangeCredentials(parameters.id);
            // RemoveContent comes from the request form and the id from the route, so the DELETE
            // request must carry the flag as form data.
            Delete["/ndauthentication/{id}"] = parameters => RemoveCredentials(parameters.id, Request.Form.RemoveContent);
            Post["/ndauthentication/{id}/cabinet"] = parameters => AddCabinet(parameters.id);
            Get["/ndauthentication/{id}/cabinets"] = parameters => GetNotAddedCredentialNdCabinets(parameters.id);

            Get["/access"] = _ => ShowServiceAccess();
            Post["/access"] = _ => AddServiceAccess();
            Delete["/access/{id}"] = parameters => RemoveServiceAccess(parameters.id);

                        Get["/cabinets"] = _ => ShowCabinets();
                        Post["/cabinets/{cabinetId}"] = parameters => SetCabinet(parameters.cabinetId);
                        Delete["/cabinets/{cabinetId}"] = parameters => RemoveCabinet(parameters.cabinetId, Request.Form.RemoveContent);

            Get["/storagelocation"] = _ => ShowStorageLocation();
            Post["/storagelocation"] = _ => SetStorageLocation();
            Get["/globalfiltering"] = _ => ShowGlobalFilter();
            Post["/globalfiltering"] = _ => SetGlobalFilters();

            Get["/network"] = _ => ShowNetwork();
            Post["/network"] = _ => SetNetwork();

            Get["/syncfrequency"] = _ => ShowSyncFrequency();
            Post["/syncfrequency"] = _ => SetSyncFrequency();

            Get["/smtpsettings"] = _ => ShowSmtpSettings();
            Post["/smtpsettings"] = _ => SetSmtpSettings();
            Post["/smtpsettings/sendtestemail"] = _ => SendTestEmail();

            Get["/logretention"] = _ => ShowLogRetention();
            Post["/logretention"] = _ => SetLogRetention();
        }

        /// <summary>
        /// This is valid only once Context.CurrentUser is set, which the constructor's
        /// RequiresAuthentication ensures for these routes.
        /// </summary>
        private string UserName => Context.CurrentUser.UserName;

        /// <summary>
        /// Matches one or more characters that are neither whitespace nor commas, then a hyphen,
        /// then one or more such characters. For example "abc-123" and "a-b-c" match, but "abc" and
        /// "a b-c" do not.
        /// </summary>
        private readonly Regex flexStoreIdRegex = new Regex("^[^\\s,]+-[^\\s,]+$", RegexOptions.Compiled);

        private object GetNotAddedCredentialNdCabinets(int id)
        {
            // These are the cabinet ids already recorded for the credential, and they are used
            // below to exclude those cabinets.
            var dbCabinetsIds = credentialsService.GetCredentialCabinetIds(id);
            // The id comparison ignores case, so a stored "CAB1" hides a reported "cab1". The
            // remaining cabinets are grouped by RepositoryId into a dictionary whose value for
            // each repository is the list of its cabinets, and the Select passes each group
            // through unchanged.
            var cabinets = credentialsService.GetNdCredentialCabinets(id)
                .Where(ndCabinet => !dbCabinetsIds.Contains(ndCabinet.Id, StringComparer.OrdinalIgnoreCase))
                .GroupBy(ndCabinet => ndCabinet.RepositoryId)
                .Select(ndGroupedCabinet => ndGroupedCabinet)
                .ToDictionary(gdc => gdc.Key, gdc => gdc.ToList());
            // The JSON is an object keyed by repository id, and it is empty when every reported
            // cabinet is already recorded.
            return Response.AsJson(cabinets);
        }

        private object ShowCredentials()
        {
            // The result message, looked up by the page model's name, is handed to the view
            // through ViewBag.
            ViewBag.ResultMessage = GetResultMessage("CredentialsPageModel");
            var pageModel = CreateCredentialsPageModel();
            // An audit action is logged each time the page is viewed, before the view is returned.
            LogAuditAction(Resources.Audit_AccessZentaNorAuthenticationPageKey,
                Resources.Audit_AccessZentaNorAuthenticationPage);
            return View["ZentaNorAuthentication.cshtml", pageModel];
        }

        /// <summary>
        /// Combines three independent reads, credentials and hosts from the credentials service and
        /// cabinets from storage, into one model for the view.
        /// </summary>
        private CredentialsPageModel CreateCredentialsPageModel()
        {
            var credentialsList = credentialsService.GetCredentials();
            var hostList = credentialsService.GetHosts();
            var cabinets = storageService.GetCabinets();
            return new CredentialsPageModel(credentialsList, hostList, cabinets);
        }
    }
}
