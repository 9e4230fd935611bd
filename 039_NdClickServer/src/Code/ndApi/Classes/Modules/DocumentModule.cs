/*
 * Handlers for document queries: each reads doc, num and ver from the dynamic args, trims doc, and
 * forwards the values to documentService, returning that call's result unchanged as the response.
 */
extern alias Nancy2;
using Nancy2::Nancy;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces.ModuleServices;

namespace ZentaNor.NdClickServer.Modules {
    public sealed partial class DocumentModule : NancyModule {
        private dynamic DocumentOpened(dynamic args) {
            Logger.Debug("Document DocumentOpened call was made");
            // doc is cast to string before trimming, so a missing doc makes Trim throw.
            // Surrounding whitespace is stripped before the value is forwarded.
            string doc = ((string)args.doc).Trim();
            var num = args.num;
            var ver = args.ver;
            return documentService.DocumentOpened(doc, num, ver);
        }

        private dynamic DocumentIsOpen(dynamic args) {
            string doc = ((string)args.doc).Trim();
            // Only ver gets a default here. A missing ver becomes 0, while num and attachmentId
            // are passed on unchanged.
            if (args.ver == null) {
                args.ver = 0;
            }
            Logger.Debug("Document DocumentIsOpen call was made");
            var att = args.attachmentId;
            return documentService.DocumentIsOpen(doc, args.num, args.ver, att);
        }

        /// <summary>
        /// Unlike DocumentIsOpen, this handler and Size give ver no default.
        /// </summary>
        private dynamic LastModified(dynamic args) {
            Logger.Debug("Document LastModified call was made");
            string doc = ((string)args.doc).Trim();
            var num = args.num;
            var ver = args.ver;
            return documentService.LastModified(doc, num, ver);
        }

        private dynamic Size(dynamic args) {
            Logger.Debug("Document Size call was made");
            string doc = ((string)args.doc).Trim();
            var num = args.num;
            var ver = args.ver;
            return documentService.Size(doc, num, ver);
        }
    }
}
