/*
 * Serves a local HTTP API under /renvidexext where every handler is a POST to the same path, and
 * the form field "action" picks which one runs. File requests pass the same gates in order:
 * offline check, renviDex availability, then a match between the "User" header and the stored
 * user. Only then does the file manager show a file choice, and the chosen file is streamed back
 * or its path is returned. Paths returned by the multi-file action go into a static set shared by
 * all module instances. The fileContent action serves only paths in that set, so
 * courtMultipleFiles must run before it for a given file.
 */
using Nancy;
using Nancy.Extensions;
using Nancy.Responses;
using ZentaNor.NdClick.Contracts.Infrastructure.Exceptions;
using ZentaNor.NdClick.Contracts.Interfaces;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;

namespace ZentaNor.NdClickServer.Modules
{
    public sealed class renviDexExtensionsModule : NancyModule
    {
        private const string OctetStreamType = "application/octet-stream";
        private const string TextMimeTypePrefix = "text/";
        /// <summary>
        /// Put before the escaped file name, separated by "|", in the attachment name built by
        /// GetNormalizedFileNameForHeader.
        /// </summary>
        private const string UriEncodedDataStringMarker = "UriEncodedDataString";
        private readonly INdClickFunctionality ndClickFunctionality;
        private readonly IFileManager fileManager;
        private readonly INdClickLogger logger;
        private readonly IOfflineModeManager offlineModeManager;
        private readonly string[] mimeTypesForConversionToStream = { "application/json", "application/xml" };
        /// <summary>
        /// Paths the user picked through CourtMultipleFiles, compared without regard to case. This
        /// module only adds entries and never removes them, and the set is static, so it lasts for
        /// the life of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> chosenFileNames = new ConcurrentDictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        public renviDexExtensionsModule(INdClickFunctionality ndClickFunctionality, IFileManager fileManager, INdClickLogger logger, IOfflineModeManager offlineModeManager)
            : base("/renvidexext")
        {
            this.ndClickFunctionality = ndClickFunctionality;
            this.fileManager = fileManager;
            this.logger = logger;
            this.offlineModeManager = offlineModeManager;
            // All five routes share the empty path, so only the condition decides which one runs.
            // It compares the trimmed "action" form value without regard to case, so " CourtFile "
            // selects this handler.
            this.Post(
                string.Empty,
                args => this.CourtFile(args.Request),
                ctx => ((string)ctx.Request.Form.action).Trim().Equals("courtfile", StringComparison.InvariantCultureIgnoreCase),
                "renviDex IP Court File");

            this.Post(
              string.Empty,
              args => this.CourtMultipleFiles(args.Request),
              ctx => ((string)ctx.Request.Form.action).Trim().Equals("courtMultipleFiles", StringComparison.InvariantCultureIgnoreCase),
              "renviDex IP Court Files");

            this.Post(
              string.Empty,
              args => this.RetrieveFileContent(args.Request),
              ctx => ((string)ctx.Request.Form.action).Trim().Equals("fileContent", StringComparison.InvariantCultureIgnoreCase),
              "renviDex IP Court File Content");

            this.Post(
              string.Empty,
              args => this.GetApiVersion(args.Request),
              ctx => ((string)ctx.Request.Form.action).Trim().Equals("apiVersion", StringComparison.InvariantCultureIgnoreCase),
              "ndClick API version");

            this.Post(
              string.Empty,
              args => this.GetImportedWebSitesInfo(args.Request),
              ctx => ((string)ctx.Request.Form.action).Trim().Equals("importedWebSitesInfo", StringComparison.InvariantCultureIgnoreCase),
              "imported web sites info");
        }

        /// <summary>
        /// Returns the single file the user picks as an attachment stream. It throws
        /// OfflineModeException, RenviDexNotinstalledException or InvalidRenviDexUser when a gate
        /// fails.
        /// </summary>
        private object CourtFile(dynamic arg)
        {
            logger.Debug("renviDex CourtFile call was made");
            if (offlineModeManager.IsOffline())
            {
                throw new OfflineModeException();
            }

            if (!ndClickFunctionality.renviDexAvailable())
            {
                // Convert.ToBoolean gives false for a missing field and accepts "true" or "false"
                // in any case. Any other text throws FormatException before either exception below
                // is raised.
                var skipErrorMessage = Convert.ToBoolean((string)Request.Form.skipErrorMessage);
                logger.Debug($"Unable to open court filing dialog due to renviDex not being available.");
                if (skipErrorMessage)
                {
                    throw new RenviDexNotinstalledException(true);
                }

                throw new RenviDexNotinstalledException(false);
            }

            try
            {
                // The throw inside this try is also caught below. Any failure here, including a
                // user mismatch, ends as InvalidRenviDexUser, logged at error level.
                var user = Request.Headers["User"].FirstOrDefault();
                if (ndClickFunctionality.renviDexAvailable() && user != ndClickFunctionality.GetStoredNdClickUserId())
                {
                    logger.Debug("CourtFile, User from web is not equals to renviDex`s user.");
                    ndClickFunctionality.ShowErrorMessage("User from web is not equals to renviDex`s user.");
                    throw new InvalidRenviDexUser("InvalidRenviDexUser");
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "CourtFile, User from web is not equals to renviDex`s user.");
                ndClickFunctionality.ShowErrorMessage("User from web is not equals to renviDex`s user.");
                throw new InvalidRenviDexUser("InvalidRenviDexUser");
            }
            try
            {
                // Passing false asks for a single selection, and only the first returned path is
                // used. If no path comes back, the FileStream constructor throws, and the catch
                // below logs that and rethrows.
                string normalizedFileName = fileManager.CourtFile(Context.Items["browser-Agent"] as string, false).FirstOrDefault();
                // FileShare.ReadWrite lets the file open even while another process holds it for
                // writing. The stream is opened here and is only handed out by the response
                // delegate.
                var fileContent = new FileStream(normalizedFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                return new StreamResponse(() => fileContent,
                                          this.GetGetMimeTypeForFile(normalizedFileName))
                                          .AsAttachment(GetNormalizedFileNameForHeader(normalizedFileName));
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Court filing failed with exception.");
                throw;
            }
        }

        /// <summary>
        /// Same gates as CourtFile, but returns the chosen paths as text instead of file content.
        /// The caller then fetches each one through the fileContent action.
        /// </summary>
        private object CourtMultipleFiles(dynamic arg)
        {
            logger.Debug("renviDex court multiple file call was made");
            if (offlineModeManager.IsOffline())
            {
                throw new OfflineModeException();
            }

            if (!ndClickFunctionality.renviDexAvailable())
            {
                var skipErrorMessage = Convert.ToBoolean((string)Request.Form.skipErrorMessage);
                logger.Debug($"Unable to open court filing dialog due to renviDex not being available.");
                if (skipErrorMessage)
                {
                    throw new RenviDexNotinstalledException(true);
                }

                throw new RenviDexNotinstalledException(false);
            }

            try
            {
                var user = Request.Headers["User"].FirstOrDefault();
                if (ndClickFunctionality.renviDexAvailable() && user != ndClickFunctionality.GetStoredNdClickUserId())
                {
                    logger.Debug("CourtMultipleFiles, User from web is not equals to renviDex`s user.");
                    ndClickFunctionality.ShowErrorMessage("User from web is not equals to renviDex`s user.");
                    throw new InvalidRenviDexUser("InvalidRenviDexUser");
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "CourtMultipleFiles, User from web is not equals to renviDex`s user.");
                ndClickFunctionality.ShowErrorMessage("User from web is not equals to renviDex`s user.");
                throw new InvalidRenviDexUser("InvalidRenviDexUser");
            }
            try
            {
                // The form field allowMultiSelection decides whether more than one file may be
                // picked. It is parsed like skipErrorMessage, so a missing field means false.
                string[] normalizedFileNames = fileManager.CourtFile(Context.Items["browser-Agent"] as string, Convert.ToBoolean((string)Request.Form.allowMultiSelection));
                foreach (var chosenFileName in normalizedFileNames)
                {
                    // Registering each path here is what later lets RetrieveFileContent serve it.
                    chosenFileNames[chosenFileName] = true;
                }

                // Paths are joined with "|", for example "C:\a.pdf|C:\b.txt". A single pick
                // returns just that path.
                return Response.AsText(string.Join("|", normalizedFileNames));
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Court filing for multiple documents failed with exception.");
                throw;
            }
        }

        private object RetrieveFileContent(dynamic arg)
        {
            logger.Debug("Retrieve file content was called");
            if (offlineModeManager.IsOffline())
            {
                throw new OfflineModeException();
            }

            try
            {
                string fileName = (string)Request.Form.fileName;
                // Only paths returned earlier by CourtMultipleFiles are served. Any other name
                // throws UnauthorizedAccessException, which the catch logs and rethrows.
                if (!chosenFileNames.ContainsKey(fileName))
                {
                    throw new UnauthorizedAccessException("File was not chosen by the user.");
                }
                var fileContentStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                return new StreamResponse(() => fileContentStream,
                            GetGetMimeTypeForFile(fileName))
                                                .AsAttachment(GetNormalizedFileNameForHeader(fileName));
            }
            catch (Exception ex)
            {
                logger.Error(ex, "File content retrieving failed with exception.");
                throw;
            }
        }

        /// <summary>
        /// Returns the text from ndClickFunctionality.Version() without the offline or user checks.
        /// </summary>
        private object GetApiVersion(dynamic arg)
        {
            logger.Debug("Retrieve Api version");
            try
            {
                var apiVersion = ndClickFunctionality.Version();
                return Response.AsText(apiVersion);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Retrieve Api version with exception.");
                throw;
            }
        }

        /// <summary>
        /// Passes the form field extensionId through unchanged with false as the first argument and
        /// returns the result as text. No offline or user check is made.
        /// </summary>
        private object GetImportedWebSitesInfo(dynamic arg)
        {
            var extensionId = Request.Form.extensionId;
            logger.Debug("Get Imported Web Sites Info");
            try
            {
                string importedWebSitesInfo = ndClickFunctionality.GetImportedWebSitesInfo(false, extensionId);

                return Response.AsText(importedWebSitesInfo);

            }
            catch (Exception ex)
            {
                logger.Error(ex, "Retrieve Get Imported Web Sites Info with exception.");
                throw;
            }
        }

        private string GetGetMimeTypeForFile(string fileName)
        {
            var mimeType = Nancy.MimeTypes.GetMimeType(fileName);

            if (mimeTypesForConversionToStream.Contains(mimeType) ||
                mimeType.StartsWith(TextMimeTypePrefix))
            {
                return OctetStreamType;
            }

            return mimeType;
        }

        private string GetNormalizedFileNameForHeader(string filePath)
        {
            // Nancy do not support "," character in Content-Disposition header. 
            // Due to this we have to replace "," before set filename to headers. 
            var fileName = filePath.Replace(",", string.Empty);

            // The whole path is escaped, not just the file name. For example "C:\a,b.pdf" becomes
            // "C:\ab.pdf" and then "UriEncodedDataString|C%3A%5Cab.pdf".
            return $"{UriEncodedDataStringMarker}|{Uri.EscapeDataString(fileName)}";
        }
    }
}
