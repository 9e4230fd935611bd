using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;

namespace ZentaNor.NdClick.Contracts.Models
{
    /// <summary>
    /// The documents that ndClick keeps for one user of one API host, under the echo folder's host\user folder.
    /// </summary>
    public class LocalDocumentList
    {
        private string fileStorageLocation;

        public LocalDocumentList(string host, string user, string fileStorageLocation)
        {
            Host = host;
            User = user;
            this.fileStorageLocation = fileStorageLocation;
        }

        public string Host { get; set; }

        public string User { get; set; }

        public ConcurrentDictionary<string, LocalDocument> Documents { get; set; } = new ConcurrentDictionary<string, LocalDocument>();

        /// <summary>
        /// The echo folder is not stored with the list: it is set again when the list is read.
        /// </summary>
        public void SetFileStorageLocation(string location)
        {
            fileStorageLocation = location;
        }

        public string CreateDocumentKey(string doc, int docNum, int verNum)
        {
            return $"{doc}|{docNum}|{verNum}";
        }

        public string CreateAttachmentKey(string doc, int docNum, int verNum, string attachmentId)
        {
            return $"{doc}/{attachmentId}|{docNum}|{verNum}";
        }

        /// <summary>
        /// The key of the document kept at the given path.
        /// </summary>
        public string CreateDocumentKey(string location)
        {
            return Documents.FirstOrDefault(pair => string.Equals(pair.Value.Location, location, StringComparison.OrdinalIgnoreCase)).Key ?? location;
        }

        public LocalDocument GetDocument(string doc, int docNum, int verNum, string attachmentId = null)
        {
            var key = string.IsNullOrWhiteSpace(attachmentId)
                ? CreateDocumentKey(doc, docNum, verNum)
                : CreateAttachmentKey(doc, docNum, verNum, attachmentId.Trim());

            return Documents.TryGetValue(key, out var document) ? document : null;
        }

        /// <summary>
        /// Where the document lies, or else where it goes: "name id vN.ext" in the host\user folder of the echo folder.
        /// </summary>
        public string GetFileLocation(LocalDocument document)
        {
            if (!string.IsNullOrWhiteSpace(document.Location))
            {
                return document.Location;
            }

            var attributes = document.Info.Attributes;
            var fileName = $"{attributes.Name} {document.Info.DocId} v{document.Version}.{attributes.Ext}";
            fileName = string.Concat(fileName.Split(Path.GetInvalidFileNameChars()));

            return Path.Combine(fileStorageLocation, Host, User, fileName);
        }
    }
}
