/*
 * Contract for the document operations that the routes expose: listing, printing, downloading,
 * creating, importing, e-mailing, opening, querying, forgetting, uploading and deleting local
 * documents, most of them answering with dynamic values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZentaNor.NdClick.Contracts.Models;

namespace ZentaNor.NdClick.Contracts.Interfaces.ModuleServices
{
    public interface IDocumentService
    {
        string List();

        dynamic Print(string doc, int num, int ver, int copies, string batch);

        /// <summary>
        /// The download processor stores the task this returns, keyed by the request, so a later
        /// identical request waits on the same task.
        /// </summary>
        Task<dynamic> DownloadAsync(string doc, int num, int ver, string attachmentId);

        dynamic CreateFile(string ext, string name);

        IEnumerable<DocumentTypeInfo> GetFileTypes();

        dynamic SelectForImport(bool selectFolder, bool jsonFormat);

        dynamic Email(string body);

        LocalDocument Info(string doc, int num, int ver);

        dynamic Open(string doc, string attachmentId, int num, int openMode, int ver);

        dynamic DocumentOpened(string doc, int num, int ver);

        dynamic DocumentIsOpen(string doc, int num, int ver, string attachmentId);

        dynamic LastModified(string doc, int num, int ver);

        dynamic Size(string doc, int num, int ver);

        dynamic Forget(string doc, int num, int ver, string attachmentId);

        dynamic ForgetPaths(string body);

        Task<dynamic> UploadAsync(string doc, int num, int ver, bool newver, string location, string description, string verName, bool official, bool allocatesubversion);

        dynamic Delete(string doc, int num, int ver, string attachmentId, dynamic args);
    }
}
