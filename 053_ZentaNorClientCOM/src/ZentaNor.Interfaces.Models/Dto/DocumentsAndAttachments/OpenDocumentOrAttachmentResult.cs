/*
 * Reports the outcome of opening either a document or an attachment and is built empty, then
 * filled once by InitializeResult. That call sets the path, type, document and attachment details
 * and the read-only flag, then the inherited ready state.
 * OpenDocumentOrAttachmentResultsCollection treats its batch as ready only when each such item is.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IOpenDocumentOrAttachmentResult))]
    [Guid("E9F0875C-4254-4395-8EFE-EB3CA9308BC4")]
    [ProgId("ZentaNor.OpenDocumentOrAttachmentResult")]
    public class OpenDocumentOrAttachmentResult : BaseOperationResult, IOpenDocumentOrAttachmentResult
    {
        /// <summary>
        /// Gets file type.
        /// </summary>
        public int DocumentType { get; private set; }

        /// <summary>
        /// Gets file path.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Gets the sign if document was opened in read only mode.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// Gets the document info.
        /// </summary>
        public IDocumentInfo DocumentInfo { get; private set; }

        /// <summary>
        /// Gets the attachment info.
        /// </summary>
        public IDocumentAttachmentInfo AttachmentInfo { get; private set; }

        public void InitializeResult(ExtensibilityResult result,
            string filePath,
            DocumentType documentType,
            IDocumentInfo documentInfo,
            IDocumentAttachmentInfo documentAttachmentInfo,
            bool isReadOnly = false)
        {
            Result = (int)result;
            FilePath = filePath;
            // Stored as int for COM; ToString maps it back to the enum.
            DocumentType = (int)documentType;
            DocumentInfo = documentInfo;
            AttachmentInfo = documentAttachmentInfo;
            IsReadOnly = isReadOnly;


            // Last step, so the ready state follows all the assignments above.
            SetResultReadyState();
        }

        public override string ToString()
        {
            // The type name is fully qualified because inside this class the simple name
            // DocumentType refers to the int property, not the enum.
            return
                $"{nameof(ResultReady)}: {ResultReady}, {nameof(Result)}: {(ExtensibilityResult)Result}, {nameof(DocumentType)}: {(Client.COM.Models.DocumentType)DocumentType}, {nameof(FilePath)}: {FilePath}, {nameof(DocumentInfo)}: {DocumentInfo}, {nameof(AttachmentInfo)}: {AttachmentInfo}, {nameof(IsReadOnly)}: {IsReadOnly}";
        }
    }
}
