/*
 * Serves a browser extension from one Nancy route group at "/renvidexext", where every route is a
 * POST to the module root and the trimmed, case-insensitive "action" form field picks the handler.
 * The four file handlers (single court file, multiple court files, file content, save files) first
 * run the offline, RenviDex availability and RenviDex user checks in that order, then hand the
 * work to the Chrome extension functionality. The version, imported-sites and settings handlers
 * skip those checks and just wrap a service result as text or JSON. Single files are streamed back
 * as attachments whose MIME type and header file name are built by two helpers. Every handler logs
 * any exception and rethrows it.
 */
namespace ZentaNor.NdClickServer.Modules
{
    extern alias Nancy2;
    using Nancy2::Nancy;
    using ZentaNor.NdClick.Contracts.Interfaces;
    using ZentaNor.NdClick.Contracts.Infrastructure.Exceptions;
    using Microsoft.CSharp.RuntimeBinder;
    using System;
    using System.IO;
    using System.Linq;
    using Nancy2::Nancy.Responses;
    using System.Diagnostics.Contracts;

    using Newtonsoft.Json;

    public sealed class RenviDexExtensionsModule : NancyModule
    {
        /// <summary>
        /// Content type that replaces JSON, XML and every "text/" type when a file is streamed
        /// back.
        /// </summary>
        private const string OctetStreamType = "application/octet-stream";
        private const string TextMimeTypePrefix = "text/";

        // This prefix is needed to force JavaScript to send url encoded pat/filename strings.
        // Otherwise text with special symbols like "#" is truncated in URL during navigation
        private const string UriEncodedDataStringMarker = "UriEncodedDataString";

        /// <summary>
        /// Collaborators injected by the constructor; the handlers and checks only read them.
        /// </summary>
        private readonly INdClickFunctionality ndClickFunctionality;
        private readonly IChromeExtensionFunctionality chromeExtensionFunctionality;
        private readonly INdClickLogger logger;
        private readonly IOfflineModeManager offlineModeManager;

        /// <summary>
        /// Matched exactly against the result of MimeTypes.GetMimeType, so only these literal
        /// strings are replaced.
        /// </summary>
        private readonly string[] mimeTypesForConversionToStream =
        {
            // Needed for .MSG
            "application/json",

            // In this case Nancy has some conver issue.
            "application/xml"
        };

        /// <summary>
        /// Routes are relative to the "/renvidexext" base path passed to NancyModule.
        /// </summary>
        public RenviDexExtensionsModule(
            INdClickFunctionality ndClickFunctionality,
            IChromeExtensionFunctionality chromeExtensionFunctionality,
            INdClickLogger logger,
            IOfflineModeManager offlineModeManager)
            : base("/renvidexext")
        {
            this.ndClickFunctionality = ndClickFunctionality;
            this.chromeExtensionFunctionality = chromeExtensionFunctionality;
            this.logger = logger;
            this.offlineModeManager = offlineModeManager;

            // ReSharper disable ArgumentsStyleNamedExpression
            Post(
                string.Empty,
                args => (object)CourtFile(args.Request),
                ctx => CheckActionCondition((string)ctx.Request.Form.action, "courtfile"),
                "renviDex IP Court File");

            // All routes share the empty path, so Nancy tells them apart only by their condition
            // lambdas; each action value is unique, so at most one condition matches a request.
            Post(
                string.Empty,
                args => (object)CourtMultipleFiles(args.Request),
                ctx => CheckActionCondition((string)ctx.Request.Form.action, "courtMultipleFiles"),
                "renviDex IP Court Files");

            Post(
                string.Empty,
                args => (object)RetrieveFileContent(args.Request),
                ctx => CheckActionCondition((string)ctx.Request.Form.action, "fileContent"),
                "renviDex IP Court File Content");

            Post(
                string.Empty,
                args => (object)GetApiVersion(args.Request),
                ctx => CheckActionCondition((string)ctx.Request.Form.action, "apiVersion"),
                "ndClick API version");

            Post(
                string.Empty,
                args => (object)GetImportedWebSitesInfo(args.Request),
                ctx => CheckActionCondition((string)ctx.Request.Form.action, "importedWebSitesInfo"),
                "imported web sites info");

            Post(
                string.Empty,
                args => (object)SaveFiles(args.Request),
                ctx => CheckActionCondition((string)ctx.Request.Form.action, "savefile"),
                "renviDex Import files.");

            Post(
                string.Empty,
                args => (object)GetChromeExtensionSettings(args.Request),
                ctx => CheckActionCondition((string)ctx.Request.Form.action, "chromeExtensionSettings"),
                "chrome extension settings");
            // ReSharper restore ArgumentsStyleNamedExpression
        }

        /// <summary>
        /// Returns false when the form has no "action" field; for example " CourtFile " matches
        /// "courtfile" after trimming and the case-insensitive compare.
        /// </summary>
        private static bool CheckActionCondition(string formAction, string condition)
        {
            // States the precondition for code contracts tooling; the route registrations always
            // pass a literal.
            Contract.Requires(condition != null);

            return formAction?.Trim().Equals(condition, StringComparison.InvariantCultureIgnoreCase) ?? false;
        }

        private object GetChromeExtensionSettings(object arg)
        {
            this.logger.Debug("Get the chrome extension settings.");

            try
            {
                // The settings object returned by the service is serialized to JSON by Nancy.
                return this.Response.AsJson(this.chromeExtensionFunctionality.GetChromeExtensionSettings());
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "Unable to get the intercept download settings: " + ex.Message);

                throw;
            }
        }

        private object CourtFile(object arg)
        {
            this.logger.Debug("renviDex CourtFile call was made");

            // Offline mode is checked first, so nothing is asked of RenviDex while offline; each
            // check throws to end the request.
            this.PerformOfflineCheck();
            this.PerformRenviDexAvailabilityCheck();
            this.PerformRenviDexUserCheck();

            try
            {
                // The browser agent comes from the request context items and is null if that key
                // is missing or not a string; only the first path of the returned collection is
                // used.
                var filePath = this.chromeExtensionFunctionality.CourtFile(
                        this.Context.Items["browser-Agent"] as string).FirstOrDefault();

                // The FileStream factory runs when Nancy writes the response body, so opening the
                // file happens after this try block; FileShare.ReadWrite lets the file stay open
                // for writing elsewhere.
                return new StreamResponse(
                    () => new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite),
                    this.GetGetMimeTypeForFile(filePath)).AsAttachment(
                        this.GetNormalizedFileNameForHeader(filePath),
                        null);
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "Court filing failed with exception.");

                throw;
            }
        }

        private object CourtMultipleFiles(object arg)
        {
            this.logger.Debug("renviDex court multiple file call was made");

            this.PerformOfflineCheck();
            this.PerformRenviDexAvailabilityCheck();
            this.PerformRenviDexUserCheck();

            try
            {
                // Convert.ToBoolean gives false for a missing field, accepts "true"/"false" in any
                // case, and throws FormatException on other text, which the catch logs and
                // rethrows.
                var courtMultipleFiles = this.chromeExtensionFunctionality.CourtFile(
                    this.Context.Items["browser-Agent"] as string, Convert.ToBoolean((string)Request.Form.allowMultiSelection));
                // The paths are sent as one string, for example ["a.doc", "b.pdf"] becomes
                // "a.doc|b.pdf".
                return Response.AsText(string.Join("|", courtMultipleFiles));
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "Court filing for multiple documents failed with exception.");

                throw;
            }
        }

        private object SaveFiles(object arg)
        {
            this.logger.Debug("renviDex save files call was made");

            this.PerformOfflineCheck();
            this.PerformRenviDexAvailabilityCheck();
            this.PerformRenviDexUserCheck();

            try
            {
                var browserAgent = this.Context.Items["browser-Agent"] as string;
                // Null here means the "pathfile" field was missing or not a JSON string array.
                var pathFiles = this.GetFilesForUploadingFromRequest();

                // Both a failed parse and an empty array end as ArgumentException, logged and
                // rethrown by the catch below.
                if (pathFiles == null || !pathFiles.Any())
                {
                    throw new ArgumentException("Collection of files for uploading is empty or invalid.");
                }

                // Whatever SaveFiles returns is handed to Nancy unchanged as the response.
                return this.chromeExtensionFunctionality.SaveFiles(pathFiles, browserAgent);
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "Save files failed with exception.");

                throw;
            }
        }

        private object RetrieveFileContent(object arg)
        {
            this.logger.Debug("Retrieve file content was called");

            this.PerformOfflineCheck();
            this.PerformRenviDexAvailabilityCheck();
            this.PerformRenviDexUserCheck();

            try
            {
                // The posted "fileName" value is used as the file path as it stands.
                var filePath = (string)this.Request.Form.fileName;

                return new StreamResponse(
                    () => new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite),
                    this.GetGetMimeTypeForFile(filePath)).AsAttachment(
                        this.GetNormalizedFileNameForHeader(filePath),
                        null);
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "File content retrieving failed with exception.");

                throw;
            }
        }

        private object GetApiVersion(object arg)
        {
            this.logger.Debug("Retrieve Api version");

            try
            {
                var apiVersion = this.ndClickFunctionality.Version();

                return Response.AsText(apiVersion);
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "Retrieve Api version with exception.");

                throw;
            }
        }

        private object GetImportedWebSitesInfo(object arg)
        {
            // The extension id is a dynamic form value passed straight to the service together
            // with the false flag.
            var sender = Request.Form.extensionId;

            this.logger.Debug("Get Imported Web Sites Info");
            try
            {
                string webSitesStatus = this.ndClickFunctionality.GetImportedWebSitesInfo(false, sender);

                return Response.AsText(webSitesStatus);
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "Retrieve Get Imported Web Sites Info with exception.");

                throw;
            }
        }

        private void PerformOfflineCheck()
        {
            // OfflineModeException stops the calling handler before any RenviDex check runs.
            if (this.offlineModeManager.IsOffline())
            {
                throw new OfflineModeException();
            }
        }

        private void PerformRenviDexAvailabilityCheck()
        {
            if (!this.ndClickFunctionality.IsRenviDexAvailable())
            {
                // The "skipErrorMessage" form field becomes the exception's flag; a missing field
                // gives false.
                var skipErrorMessage = Convert.ToBoolean((string)Request.Form.skipErrorMessage);

                this.logger.Debug("RenviDex is not available.");
                if (skipErrorMessage)
                {
                    throw new RenviDexNotinstalledException(true);
                }

                throw new RenviDexNotinstalledException(false);
            }
        }

        private void PerformRenviDexUserCheck()
        {
            try
            {
                // Takes the first "User" header value, or null when the header is absent.
                var ndclickUserId = this.Request.Headers["User"].FirstOrDefault();

                // The string compare is ordinal and case-sensitive, and a missing header never
                // equals a non-null stored id; when RenviDex is unavailable this check passes.
                if (this.ndClickFunctionality.IsRenviDexAvailable() && ndclickUserId != this.ndClickFunctionality.GetStoredNdClickUserId())
                {
                    this.logger.Debug("User from web is not equals to renviDex`s user.");

                    this.ndClickFunctionality.ShowErrorMessage("User from web is not equals to renviDex`s user.");

                    throw new InvalidRenviDexUser("InvalidRenviDexUser");
                }
            }
            catch (Exception ex)
            {
                // This catch also receives the InvalidRenviDexUser thrown above, so on a mismatch
                // the message is shown again and a new exception replaces it; any other error
                // here, such as reading the stored id, also ends as InvalidRenviDexUser.
                this.logger.Error(ex, "User from web is not equals to renviDex`s user.");

                this.ndClickFunctionality.ShowErrorMessage("User from web is not equals to renviDex`s user.");

                throw new InvalidRenviDexUser("InvalidRenviDexUser");
            }
        }

        private string GetGetMimeTypeForFile(string fileName)
        {
            // The MIME type is looked up from the file name's extension.
            var mimeType = MimeTypes.GetMimeType(fileName);

            // For example "notes.txt" maps to "text/plain" and is sent as octet-stream, while
            // "report.pdf" keeps "application/pdf".
            return this.mimeTypesForConversionToStream.Contains(mimeType) || mimeType.StartsWith(TextMimeTypePrefix)
                    ? OctetStreamType
                    : mimeType;
        }

        private string GetNormalizedFileNameForHeader(string filePath)
        {
            // Commas are removed from the whole path before escaping, so none reach the header,
            // even encoded.
            var normalizedFileName = filePath.Replace(",", string.Empty);

            // For example "C:\a,b.doc" becomes "UriEncodedDataString|C%3A%5Cab.doc", since
            // EscapeDataString escapes everything but unreserved characters.
            return $"{UriEncodedDataStringMarker}|{Uri.EscapeDataString(normalizedFileName)}";
        }

        private string[] GetFilesForUploadingFromRequest()
        {
            try
            {
                // Expects a JSON array of path strings; a JSON "null" also yields null, and parse
                // errors are logged and turned into null for SaveFiles to reject.
                return JsonConvert.DeserializeObject<string[]>((string)this.Request.Form.pathfile);
            }
            catch (Exception ex)
            {
                this.logger.Error(ex);
                return null;
            }
        }
    }
}
