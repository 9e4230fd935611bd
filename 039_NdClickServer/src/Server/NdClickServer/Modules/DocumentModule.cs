/*
 * Serves document requests in a Nancy module: listing, printing, downloading and creating files.
 * Each handler logs at debug level and reads its arguments from the request form. Every handler
 * except List first throws OfflineModeException when offline mode is on. Work is handed to the
 * document service, or for downloads to the download requests processor.
 */
extern alias Nancy2;
using System;
using System.Threading.Tasks;
using Nancy2::Nancy;
using ZentaNor.NdClick.Contracts.Infrastructure.Exceptions;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces.ModuleServices;
using ZentaNor.NdClick.Contracts.Models;

namespace ZentaNor.NdClickServer.Modules
{
    public sealed partial class DocumentModule: NancyModule
    {
        private readonly IDocumentService documentService;
        private readonly IOfflineModeManager offlineModeManager;
        private readonly INdClickLogger Logger;
        private readonly IDownloadRequestsProcessor downloadRequestsProcessor;

        private string List(dynamic args)
        {
            Logger.Debug("Document List call was received");
            return documentService.List();
        }

        private async Task<dynamic> PrintFile(dynamic args)
        {
            Logger.Debug("Document PrintFile call was received");
            // The offline check runs before the form is read, so offline calls fail without
            // parsing any input.
            if (offlineModeManager.IsOffline())
                throw new OfflineModeException();
            
            string doc = ((string) Request.Form.doc).Trim();
            // Slashes become colons, so "A/B" reaches the service as "A:B".
            doc = doc.Replace('/', ':');
            // int.Parse throws on non-numeric text, so a bad num, ver or copies value fails the
            // request.
            int num = int.Parse(Request.Form.num);
            int ver = int.Parse(Request.Form.ver);
            int copies = int.Parse(Request.Form.copies);
            string batch = (string) Request.Form.batch;
            return documentService.Print(doc, num, ver, copies, batch);
        }

        private async Task<dynamic> Download(dynamic args)
        {
            Logger.Debug("Document Download call was received");
            if (offlineModeManager.IsOffline())
                throw new OfflineModeException();
            
            // Trimming after the replace gives the same result as PrintFile, because Trim only
            // removes whitespace. A missing ver falls back to 0.
            var doc = new DocumentDownloadRequest(((string) Request.Form.doc).Replace('/', ':').Trim(),
                int.Parse(Request.Form.num),
                Request.Form.ver != null ? int.Parse(Request.Form.ver) : 0,
                (string) Request.Form.attachmentId);
            return downloadRequestsProcessor.DownloadDocument(doc);
        }

        private dynamic CreateFile(dynamic args)
        {
            Logger.Debug("Document CreateFile call received");
            if (offlineModeManager.IsOffline())
                throw new OfflineModeException();
            
            // Both values are trimmed, so padded form fields still match.
            var ext = ((string)Request.Form.ext).Trim();
            var name = ((string)Request.Form.name).Trim();
            return documentService.CreateFile(ext, name);
        }
    }
}
