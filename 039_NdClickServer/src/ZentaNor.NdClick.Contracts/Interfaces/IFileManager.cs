/*
 * Contract for local file work: printing, open checks, creating a file for a user and host,
 * listing file types, picking files or a folder to import, and opening in RenviDex.
 */
using System.Collections.Generic;
using ZentaNor.NdClick.Contracts.Models;

namespace ZentaNor.NdClick.Contracts.Interfaces
{
    public interface IFileManager
    {
        object PrintFile(string doc, int ver, string docLocation, int copies, string batch);

        bool IsOpen(string filePath);

        string CreateFile(string extension, string name, string user, string apiHost);

        IEnumerable<DocumentTypeInfo> GetFileTypes();

        List<object> SelectForImport(bool selectFolder, bool jsonFormat);

        void OpenWithRenviDex(string documentId, int actionMode, string version = null);
    }
}
