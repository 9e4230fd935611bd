/*
 * Maps the /document HTTP endpoints of a Nancy module onto handler methods. The constructor stores
 * the injected logger and services in fields the handlers use, then registers routes. Bare POSTs
 * are told apart by the trimmed form field action, compared case-insensitively, while GET and
 * DELETE routes carry the document, number and version in the path. The Nancy2 alias selects the
 * assembly that supplies NancyModule, while Nancy.Extensions resolves through the default alias.
 */
extern alias Nancy2;
using System;
using Nancy2::Nancy;
using Nancy.Extensions;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces.ModuleServices;

namespace ZentaNor.NdClickServer.Modules
{
    public sealed partial class DocumentModule : NancyModule
    {
        /// <summary>
        /// The base path /document is prefixed to every route pattern registered below.
        /// </summary>
        public DocumentModule(INdClickLogger logger, IDocumentService documentService,
            IOfflineModeManager offlineModeManager,
            IDownloadRequestsProcessor downloadRequestsProcessor)
            : base("/document")
        {
            this.documentService = documentService;
            this.offlineModeManager = offlineModeManager;
            Logger = logger;
            this.downloadRequestsProcessor = downloadRequestsProcessor;
            // The seven POST routes share the empty path and only the action condition picks one,
            // so action=" Download " still reaches Download after trimming and case folding.
            Post("", Download, ctx => ((string) ctx.Request.Form.action).Trim().Equals("download", StringComparison.InvariantCultureIgnoreCase), "Document Download");
            Post("", Upload, ctx => ((string) ctx.Request.Form.action).Trim().Equals("upload", StringComparison.InvariantCultureIgnoreCase), "Document Upload");
            Post("", args => PrintFile(args), ctx => ((string) ctx.Request.Form.action).Trim().Equals("print", StringComparison.InvariantCultureIgnoreCase), "Print Document");
            Post("", args => Open(args), ctx => ((string) ctx.Request.Form.action).Trim().Equals("open", StringComparison.InvariantCultureIgnoreCase), "Open Document");
            Post("", args => CreateFile(args), ctx => ((string) ctx.Request.Form.action).Trim().Equals("createfile", StringComparison.InvariantCultureIgnoreCase), "Create File");
            Post("", args => SelectForImport(args), ctx => ((string) ctx.Request.Form.action).Trim().Equals("selectforimport", StringComparison.InvariantCultureIgnoreCase), "Select for Import");
            Post("", args => Forget(args), ctx => ((string) ctx.Request.Form.action).Trim().Equals("forget", StringComparison.InvariantCultureIgnoreCase), "Forget Document");
            // Forgetting paths has its own subpath and accepts any POST without checking action.
            Post("/forgetpaths", args => ForgetPaths(args), ctx => true, "Forget Paths");
            Get("", args => List(args), ctx => true, "Document List");
            // The segment splits on literal pipes, with int constraints on num and ver, so
            // /document/plan|12|3/opentime gives doc plan, num 12 and ver 3; a non-integer number
            // does not match.
            Get("/{doc}|{num:int}|{ver:int}/opentime", args => DocumentOpened(args), ctx => true, "Document last opened");
            Get("/{doc}|{num:int}|{ver:int}/isopen", args => DocumentIsOpen(args), ctx => true, "Document is open");
            // An extra attachmentId segment before the pipes routes attachment checks to the same
            // DocumentIsOpen handler.
            Get("/{doc}/{attachmentId}|{num:int}|{ver:int}/isopen", args => DocumentIsOpen(args), ctx => true, "Document attachment is open");
            Get("/{doc}|{num:int}|{ver:int}/lastmodtime", args => LastModified(args), ctx => true, "Document last modified");
            Get("/{doc}|{num:int}|{ver:int}/size", args => Size(args), ctx => true, "Document size");
            Get("/{doc}|{num:int}|{ver:int}", args => Info(args), ctx => true, "Document Information");
            // The path filetypes contains no pipes, so it cannot match the document patterns.
            Get("/filetypes", args => FileTypes(args), ctx => true, "File types");
            // Both DELETE routes go to the same Delete handler, and attachmentId is captured only
            // in this form.
            Delete("/{doc}/{attachmentId}|{num:int}|{ver:int}", args => Delete(args), ctx => true, "Delete Version Attachment");
            Delete("/{doc}|{num:int}|{ver:int}", args => Delete(args), ctx => true, "Delete Document");
            Post("/email", args => Email(args), ctx => true, "Send Email");
        }
    }
}
