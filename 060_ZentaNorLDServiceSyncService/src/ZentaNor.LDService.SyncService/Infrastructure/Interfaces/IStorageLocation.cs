/*
 * Works out where a document's files go: the full path of a version or attachment file at a given
 * index, and a new temporary file stream for a document, with or without a version.
 */
using System.IO;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.LDService.SyncService.Infrastructure.Interfaces
{
    public interface IStorageLocation
    {
        string GetFullFilePath(Document document, NdVersionInformation versionInfo, int index);

        string GetFullFilePath(Document document, NdAttachment attachment, int index);

        FileStream CreateTempFileStream(Document document, NdVersionInformation versionInfo);

        FileStream CreateTempFileStream(Document document);
    }
}
