/*
 * Nancy route handlers for document requests. Each logs the call and delegates to documentService;
 * the import, email and open handlers first throw OfflineModeException when offlineModeManager
 * reports offline, so the service is never reached then. Inputs come from form fields, the raw
 * request body or route parameters.
 */
extern alias Nancy2;
using System;
using Nancy2::Nancy;
using Nancy2::Nancy.IO;
using ZentaNor.IoC;
using ZentaNor.NdClick.Contracts.Infrastructure.Exceptions;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces.ModuleServices;
using ZentaNor.NdClick.Contracts.Models;

namespace ZentaNor.NdClickServer.Modules {
    public sealed partial class DocumentModule : NancyModule {
        private System.Collections.Generic.IEnumerable<DocumentTypeInfo> FileTypes(dynamic arg)
        {
            Logger.Debug("Document FileTypes call was received");
            return documentService.GetFileTypes();
        }

        private dynamic SelectForImport(dynamic args)
        {
            bool selectFolder;
            // TryParse leaves the flag false when the form field is missing or not a boolean, so
            // both flags default to false.
            Boolean.TryParse(Request.Form.selectFolder, out selectFolder);
            bool jsonFormat;
            Boolean.TryParse(Request.Form.jsonFormat, out jsonFormat);

            Logger.Debug("SelectForImport call was made, selectFolder: " + selectFolder);
            if (offlineModeManager.IsOffline())
            {
                throw new OfflineModeException();
            }

            return documentService.SelectForImport(selectFolder, jsonFormat);
        }

        private dynamic Email(dynamic args)
        {
            Logger.Debug("Document Email call was received");
            if (offlineModeManager.IsOffline())
            {
                throw new OfflineModeException();
            }

            // The whole body is read as one string and handed to the service unparsed.
            var body = ReadRequestBodyAsString(RequestStream.FromStream(Request.Body));
            return documentService.Email(body);
        }

        private LocalDocument Info(dynamic args)
        {
            Logger.Debug("Document Info call was received");
            // Only doc is trimmed; num and ver pass through as dynamic route values.
            return documentService.Info(((string) args.doc).Trim(), args.num, args.ver);
        }

        private dynamic Open(dynamic arg)
        {
            Logger.Debug("Document Open call was received");
            if (offlineModeManager.IsOffline())
            {
                throw new OfflineModeException();
            }

            string doc = ((string) Request.Form.doc).Trim();
            string attachmentId = (string) Request.Form.attachmentId;
            // int.Parse throws when num is missing or not numeric, whereas ver falls back to 0
            // only when absent: no ver gives 0, but "abc" throws FormatException.
            int num = int.Parse(Request.Form.num);
            int openMode = Request.Form.openMode;
            int ver = Request.Form.ver == null ? 0 : int.Parse(Request.Form.ver);
            return documentService.Open(doc, attachmentId, num, openMode, ver);
        }
    }
}
