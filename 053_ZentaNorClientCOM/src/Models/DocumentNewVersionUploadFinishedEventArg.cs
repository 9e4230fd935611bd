/*
 * Event payload raised when a new-version upload finishes. It wraps an upload result and reads
 * Result, FailureReason, LocalFilePath and the original request from it on each access instead of
 * copying them.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("E7984AAE-3E85-4AD1-B7DA-7E01561365C7")]
        [ProgId("ZentaNor.DocumentNewVersionUploadFinishedEventArg")]
    [ComDefaultInterface(typeof(Interfaces.IDocumentNewVersionUploadFinishedEventArg))]
    public class DocumentNewVersionUploadFinishedEventArg : Interfaces.IDocumentNewVersionUploadFinishedEventArg
    {
        /// <summary>
        /// Hidden from COM, so COM clients reach the data only through the forwarding properties.
        /// </summary>
        [ComVisible(false)]
        public readonly Interfaces.IDocumentNewVersionUploadResult DocumentNewVersionUploadResult;

        public DocumentNewVersionUploadFinishedEventArg(Interfaces.IDocumentNewVersionUploadResult result)
        {
            DocumentNewVersionUploadResult = result;
        }

        /// <summary>
        /// With a null wrapped result these getters throw NullReferenceException, while ToString
        /// returns null.
        /// </summary>
        public int Result => DocumentNewVersionUploadResult.Result;
        public int FailureReason => DocumentNewVersionUploadResult.FailureReason;
        public string LocalFilePath => DocumentNewVersionUploadResult.LocalFilePath;
        public Interfaces.IDocumentNewVersionUploadDto DocumentNewVersionUploadRequest => DocumentNewVersionUploadResult.DocumentNewVersionUploadRequest;

        public override string ToString()
        {
            return DocumentNewVersionUploadResult?.ToString();
        }
    }
}
