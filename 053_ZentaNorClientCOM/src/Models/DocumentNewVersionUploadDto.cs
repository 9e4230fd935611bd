/*
 * Request data for uploading a new version of a document: the local document path, the document id
 * and whether to make the version official. All three are settable by COM clients.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("2FBD5FA8-706E-426A-8E7A-4587D4DFDC1F")]
        [ProgId("ZentaNor.DocumentNewVersionUploadDto")]
    [ComDefaultInterface(typeof(Interfaces.IDocumentNewVersionUploadDto))]
    public class DocumentNewVersionUploadDto : Interfaces.IDocumentNewVersionUploadDto
    {
        [DispId(1)]
        public string LocalDocumentPath { get; set; }

        [DispId(2)]
        public string DocumentId { get; set; }

        [DispId(3)]
        public bool MakeOfficial { get; set; }

        public override string ToString()
        {
            // Null strings appear as empty text, and MakeOfficial prints as True or False.
            return
                $"LocalDocumentPath: {LocalDocumentPath}, DocumentId: {DocumentId}, MakeOfficial: {MakeOfficial}";
        }
    }
}
