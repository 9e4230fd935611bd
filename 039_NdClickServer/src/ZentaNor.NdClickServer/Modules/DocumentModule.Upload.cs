/*
 * Accepts a document upload from a posted form and refuses it while the server is offline. It
 * reads the document text and version options, using defaults for numeric and boolean fields that
 * are missing or unparsable, then hands everything to the document service's asynchronous upload
 * and returns its result.
 */
extern alias Nancy2;
using System;
using System.Threading.Tasks;
using Nancy2::Nancy;
using ZentaNor.NdClick.Contracts.Infrastructure.Exceptions;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces.ModuleServices;

namespace ZentaNor.NdClickServer.Modules
{
    public sealed partial class DocumentModule : NancyModule
    {
        private async Task<object> Upload(dynamic args)
        {
            this.Logger.Debug("Document Upload call was received");
            // The offline check runs before any form field is read, so nothing is parsed while
            // offline.
            if (this.offlineModeManager.IsOffline())
            {
                throw new OfflineModeException();
            }

            string xmlData = ((string)Request.Form.doc).Trim();

            if (!int.TryParse(Request.Form.num, out int num))
            {
                // A missing or non-integer num falls back to 1, e.g. num=abc gives 1.
                num = 1;
            }

            if (!int.TryParse(Request.Form.ver, out int ver))
            {
                // A missing or unparsable ver becomes -1 before it is passed on.
                ver = -1;
            }

            if (!bool.TryParse(Request.Form.newver, out bool newVer))
            {
                newVer = false;
            }

            // These text fields are passed through as posted, with no default applied.
            string location = Request.Form.location;
            string description = Request.Form.description;
            string verName = Request.Form.verName;

            if (!bool.TryParse(Request.Form.official, out bool official))
            {
                official = false;
            }

            if (!bool.TryParse(Request.Form.allocatesubversion, out bool allocateSubversion))
            {
                allocateSubversion = false;
            }

            return await this.documentService.UploadAsync(
                xmlData,
                num,
                ver,
                newVer,
                location,
                description,
                verName,
                official,
                allocateSubversion);
        }
    }
}
