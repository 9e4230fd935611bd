/*
 * Exposes a Nancy module under /renvidex with two routes. A POST whose form action is "open"
 * checks offline mode, builds a document key from the form and makes sure the request's User
 * header matches the stored user id, then asks the file manager to open the document in renviDex
 * and returns a true or false result. A GET with a non-empty "ext" query reports whether that
 * extension is in a static set. The first such GET adds, once per process, the extensions that
 * ndClickFunctionality lists.
 */
extern alias Nancy2;
using Nancy2::Nancy;
using ZentaNor.NdClick.Contracts.Infrastructure.Exceptions;
using ZentaNor.NdClick.Contracts.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ZentaNor.NdClickServer.Modules
{
    public sealed class renviDexModule : NancyModule
    {
        private INdClickFunctionality ndClickFunctionality;
        private IFileManager fileManager;
        private INdClickLogger Logger;
        private readonly IOfflineModeManager offlineModeManager;

        /// <summary>
        /// Entries have no leading dot, so "docx" matches but ".docx" does not. The set uses the
        /// default string comparer, so lookups are case-sensitive.
        /// </summary>
        private static readonly SortedSet<string> VALID_EXTENSIONS = new SortedSet<string>
        {
            "csv",
            "dif",
            "doc",
            "dochtml",
            "docm",
            "docx",
            "docxml",
            "dot",
            "dothtml",
            "dotm",
            "dotx",
            "dqy",
            "eml",
            "hol",
            "ics",
            "iqy",
            "msg",
            "odc",
            "odp",
            "ods",
            "odt",
            "oft",
            "pot",
            "pothtml",
            "potm",
            "potx",
            "ppa",
            "ppam",
            "pps",
            "ppsm",
            "ppsx",
            "ppt",
            "ppthtml",
            "pptm",
            "pptx",
            "pptxml",
            "pst",
            "pwz",
            "rtf",
            "sldm",
            "sldx",
            "slk",
            "slw",
            "thmx",
            "vcf",
            "vcs",
            "wbk",
            "wiz",
            "xla",
            "xlam",
            "xlb",
            "xlc",
            "xlk",
            "xll",
            "xlm",
            "xls",
            "xlsb",
            "xlshtml",
            "xlsm",
            "xlsx",
            "xlt",
            "xlthtml",
            "xltm",
            "xltx",
            "xlw",
            "xnk"
        };

        /// <summary>
        /// Set once after the extension list has been merged and never reset, so
        /// RenviDexExtensionList is read only on the first CanOpen call.
        /// </summary>
        private static bool registryValuesAdded = false;

        private static object updateValidExtensionSyncObject = new object();

        public renviDexModule(
            INdClickFunctionality ndClickFunctionality,
            IFileManager fileManager,
            INdClickLogger logger,
            IOfflineModeManager offlineModeManager)

            : base("/renvidex")
        {
            this.ndClickFunctionality = ndClickFunctionality;
            this.fileManager = fileManager;
            this.Logger = logger;
            this.offlineModeManager = offlineModeManager;

            // This route only matches a POST whose form field "action" equals "open", ignoring
            // case.
            Post("", args =>
                Open(args),
                ctx => ((string)ctx.Request.Form["action"]).Equals("open", StringComparison.InvariantCultureIgnoreCase),
                "renviDex Open");

            // The GET route only matches when the "ext" query value is non-empty.
            Get("", args => CanOpen(args), ctx => !string.IsNullOrEmpty(ctx.Request.Query["ext"]), "renviDex Valid Extension");
        }

        private object Open(dynamic arg)
        {
            this.Logger.Debug("renviDex Open call was made");

            // The offline check runs before any form field is read, so offline requests fail with
            // OfflineModeException instead of returning a false result.
            if (offlineModeManager.IsOffline())
                throw new OfflineModeException();

            string envelopeId = (string)Request.Form["doc"];
            // Parsing sits outside both try blocks, so a non-numeric "num" or "openMode" throws
            // out of the handler.
            int documentNumber = int.Parse((string)Request.Form["num"]);
            string version = (string)Request.Form["ver"];
            // Any openMode other than 1 is treated as 0; for example, 2 gives mode 0.
            int actionMode = (int.Parse(Request.Form["openMode"]) == 1) ? 1 : 0;
            // Document 1 uses the bare envelope id, and later documents get a suffix. For example,
            // doc "ABC" with num 3 becomes "ABC|3".
            if (documentNumber != 1)
            {
                envelopeId += "|" + documentNumber.ToString();
            }
            try
            {
                // A missing or different User header shows an error and returns false without
                // opening anything. Exceptions thrown during the check are logged and handled the
                // same way.
                var ndUser = Request.Headers["User"].FirstOrDefault();
                if (string.IsNullOrEmpty(ndUser) || ndUser != this.ndClickFunctionality.GetStoredNdClickUserId())
                {
                    Logger.Debug("User from web is not equals to renviDex`s user.");
                    ndClickFunctionality.ShowErrorMessage("User from web is not equals to renviDex`s user.");
                    return new OperationResult2<bool>(false);
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "User from web is not equals to renviDex`s user.");
                ndClickFunctionality.ShowErrorMessage("User from web is not equals to renviDex`s user.");
                return new OperationResult2<bool>(false);
            }
            try
            {
                this.Logger.Debug(string.Format("renviDex Open: envelopeId - {0}, action - {1}, version - {2},", envelopeId, actionMode, version));

                // A version of "0" means no particular version, so null is passed to the file
                // manager.
                if (version != "0")
                {
                    this.fileManager.OpenWithRenviDex(envelopeId, actionMode, version);
                }
                else
                {
                    this.fileManager.OpenWithRenviDex(envelopeId, actionMode, null);
                }
                return new OperationResult2<bool>(true);
            }
            catch (Exception ex)
            {
                // Opening failures are logged and reported as a false result rather than thrown.
                this.Logger.Error(ex, "Error opening file with renviDex.");
                return new OperationResult2<bool>(false);
            }
        }

        /// <summary>
        /// The lock and flag make the merge run once. Dots are removed, so ".pdf" is stored as
        /// "pdf", and extensions already in the set are ignored.
        /// </summary>
        private static void AddRenviDexExtensionsIfNeeded(INdClickFunctionality ndClickFunctionality)
        {
            lock (updateValidExtensionSyncObject)
            {
                if (!registryValuesAdded)
                {
                    foreach (string extension in ndClickFunctionality.RenviDexExtensionList())
                    {
                        VALID_EXTENSIONS.Add(extension.Replace(".", string.Empty));
                    }

                    registryValuesAdded = true;
                }
            }
        }

        private object CanOpen(dynamic args)
        {
            Logger.Debug("renviDex CanOpen call was made");
            AddRenviDexExtensionsIfNeeded(ndClickFunctionality);
            // Returns the membership test as a boolean wrapped in a ValueResponse.
            return new ValueResponse<object>((object)VALID_EXTENSIONS.Contains(Request.Query["ext"]));
        }
    }
}
