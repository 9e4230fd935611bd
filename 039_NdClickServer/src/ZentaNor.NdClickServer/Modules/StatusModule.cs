/*
 * Serves the local HTTP endpoints for status, version, offline state, the logged-in-user check and
 * a few settings writes, mostly by passing each request on to the injected NdClick functionality.
 * The three POST routes share "/setValue", and each route's condition on the form field "action"
 * picks the handler. Both "/running" routes run MultiUserCheck. It needs an access token or eId
 * from the request context items, asks the API client about advanced authentication, and checks
 * the eId session. It then records the user/eId pair and returns true along with imported web site
 * info. A static field shared by every instance keeps the last eId+user pair between requests.
 */
extern alias Nancy2;
using Microsoft.CSharp.RuntimeBinder;
using Nancy2::Nancy;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces.Api;
using ZentaNor.NdClick.Contracts.Models;
using ZentaNor.NdClick.Contracts.Infrastructure.Helpers;
using ZentaNor.NdClick.Contracts.Models.Api;
using System;
using System.Linq;

namespace ZentaNor.NdClickServer.Modules
{
    public sealed class StatusModule : NancyModule
    {
        private INdClickFunctionality ndClickFunctionality;
        private IApiClient apiClient;
        private IEnhancedSecurity enhancedSecurity;
        private INdClickLogger Logger;
        private IOfflineModeManager offlineModeManager;

        public StatusModule(INdClickFunctionality ndClickFunctionality, IApiClient apiClient, IEnhancedSecurity enhancedSecurity, INdClickLogger logger, IOfflineModeManager offlineModeManager)
        {
            this.ndClickFunctionality = ndClickFunctionality;
            this.apiClient = apiClient;
            this.enhancedSecurity = enhancedSecurity;
            this.Logger = logger;
            this.offlineModeManager = offlineModeManager;

            // Each GET builds a fresh snapshot by querying the functionality, so it always
            // reflects the current settings.
            Get<NdClick.Contracts.Models.Status>("/", _ => new NdClick.Contracts.Models.Status
            {
                RenviDex = this.ndClickFunctionality.IsRenviDexAvailable(),
                RenviDexExtensions = this.ndClickFunctionality.RenviDexExtensionList(),
                IsEchoingAllowed = this.ndClickFunctionality.Echoing(),
                EchoRetention = this.ndClickFunctionality.GetEchoRetention(),
                EchoFolderLocation = this.ndClickFunctionality.GetFileStorageLocation(),
                UseMapi = this.ndClickFunctionality.GetUseMapi()
            });

            Get<NdClickInfo>("/ndClickInfo", _ => new NdClickInfo
            {
                NdClickVersion = this.ndClickFunctionality.Version()
            });

            /* 
               MultiUserCheck method checks the current user logged in on NdClick. 
               It requires an access token or eId, and rejects the request when
               advanced authentication demands an eId or the eId session can not be found  
             */
            Get("/running", args => MultiUserCheck(args), context => true, "Check logged in renviDex user");
            // The condition always returns true, so the route matches whenever the path does.
            Get<bool>("/running/renvidexext/isOffline", _ => offlineModeManager.IsOffline(), _ => true, "Check offline state.");
            Get("/running/renvidexext", args => MultiUserCheck(args), context => true, "Check logged in renviDex user");

            // The action value is compared ignoring case, so for example action=ECHOLOCATION
            // selects the second route below.
            Post("/setValue", args => EchoRetention(args),
                context => ((string)context.Request.Form.action).Equals("echoRetention", StringComparison.InvariantCultureIgnoreCase), "Set Echo Retention Days");

            Post("/setValue", args => EchoLocation(args),
                context => ((string)context.Request.Form.action).Equals("echoLocation", StringComparison.InvariantCultureIgnoreCase), "Set Echo Location");

            Post("/setValue", args => UseMapi(args),
                context => ((string)context.Request.Form.action).Equals("useMapi", StringComparison.InvariantCultureIgnoreCase), "Set useMapi for Desktop Email Integration");
        }

        /// <summary>
        /// Static, so one value is shared across all module instances and requests. MultiUserCheck
        /// sets it to the eId joined with the user name from the last call that passed the token
        /// check.
        /// </summary>
        private static string LastRequestEIdAndUser;

        /// <summary>
        /// Reads "days" from the posted form. For example, days=30 calls SetEchoRetention(30), and
        /// the bool it returns is wrapped in a ValueResponse2.
        /// </summary>
        private object EchoRetention(dynamic args)
        {
            Logger.Debug("Set EchoRetenton call was made");
            var days = 0;
            if (int.TryParse(Request.Form.days, out days))
            {
                return new ValueResponse2<bool>(ndClickFunctionality.SetEchoRetention(days));
            }
            // A missing or non-integer "days" value ends here rather than applying a default.
            throw new ArgumentException("The number of days must be included");
        }

        private object EchoLocation(dynamic args)
        {
            Logger.Debug("Set EchoLocation call was made");
            // The path is passed on unchanged, and only the functionality's bool result reaches
            // the caller.
            string location = Request.Form.path;
            return new ValueResponse2<bool>(ndClickFunctionality.SetEchoLocation(location));
        }

        private object UseMapi(dynamic args)
        {
            Logger.Debug("Set UseMapi call was made");
            var useMapi = false;
            // bool.TryParse ignores case, so "True" and "false" are accepted, while "1" or "yes"
            // reach the exception below.
            if(bool.TryParse(Request.Form.useMapi, out useMapi))
            {
                return new ValueResponse2<bool>(ndClickFunctionality.SetUseMapi(useMapi));
            }
            throw new ArgumentException("useMapi must be a boolean");
        }

        private object MultiUserCheck(dynamic args)
        {
            // These values come from the per-request context items, not straight from the HTTP
            // headers.
            var accessTokenFromRequestHeader = this.Context.Items["Access-Token"] as string;
            var eIdFromRequestHeader = this.Context.Items["eId"] as string;
            Logger.Debug("Checking Multi user. on port: " + this.Request.Url.Port);
            Logger.Debug("Checking Multi user bool: allways true");
            // Takes the first "User" header value, or null when the header is absent.
            var nameFromRequestHeader = Request.Headers["User"].FirstOrDefault();
            Logger.Debug("Checking Multi user name: " + AESEncryption.Encrypt(nameFromRequestHeader));
            bool isValid = ndClickFunctionality.CheckNdClickLogin(nameFromRequestHeader);
            Logger.Debug("Checking Multi user is valid: " + isValid);

            // At least one credential is required; only an access token is enough to get past this
            // check.
            if (string.IsNullOrEmpty(accessTokenFromRequestHeader) && string.IsNullOrEmpty(eIdFromRequestHeader))
            {
                Logger.Debug("AccessToken or eId must be provided ");
                throw new UnauthorizedAccessException("AccessToken or eId must be provided");
            }

            bool? advAuthEnabled = default(bool?);
            var newRequestEAidAndUser = eIdFromRequestHeader + nameFromRequestHeader;
            try
            {
                // Passes true when this eId+user pair differs from the previous call's. For
                // example, last "e1bob" and now "e2bob" gives true. The call blocks on the task's
                // Result.
                advAuthEnabled = this.apiClient.User.GetAdvancedAuthenticationEnabled(LastRequestEIdAndUser != newRequestEAidAndUser).Result;
            }
            catch (Exception aee)
            {
                // On failure advAuthEnabled stays null, so the eId requirement below is skipped.
                Logger.Error(aee, "GetAdvancedAuthenticationEnabled failed");
            }
            // Updated whether or not the call above succeeded, so an identical next request passes
            // false.
            LastRequestEIdAndUser = newRequestEAidAndUser;

            // Applies only when the server answered true.
            if (advAuthEnabled.HasValue && advAuthEnabled.Value && string.IsNullOrEmpty(eIdFromRequestHeader))
            {
                Logger.Debug("eId is empty but server says that eId should be");
                throw new UnauthorizedAccessException("eId must be provided");
            }

            if (!string.IsNullOrEmpty(eIdFromRequestHeader))
            {
                // Any exception from the session lookup becomes UnauthorizedAccessException.
                try
                {
                    //throw exception if session can not be found
                    enhancedSecurity.GetSessionValueByEid(eIdFromRequestHeader);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Can not get NdClickSession value");
                    throw new UnauthorizedAccessException("Can not get NdClickSession value");
                }
            }

            // Runs with an empty or null eId when only an access token was supplied.
            enhancedSecurity.SetOrUpdateUserNameEIdDictionary(nameFromRequestHeader, eIdFromRequestHeader);

            bool isRunning = true;
            // The bool is always true here; failures leave earlier through the exceptions above.
            return new AuthenticatedResult<bool, object>(isRunning, GetImportedWebSitesInfo(args));
        }

        private string GetImportedWebSitesInfo(dynamic arg)
        {
            Logger.Debug("Get Imported Web Sites Info");
            try
            {
                // Any failure is logged and turned into an empty string, so the running check
                // still succeeds without the site info.
                return this.ndClickFunctionality.GetImportedWebSitesInfo(true, "");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"Retrieve Get Imported Web Sites Info with exception.");
                return string.Empty;
            }
        }
    }
}
