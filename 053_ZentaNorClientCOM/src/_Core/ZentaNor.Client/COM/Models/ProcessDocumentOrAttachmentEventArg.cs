/*
 * Immutable COM event payload for a processed document or attachment. Only the result is required,
 * and the get-only properties are set once in the constructor.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IProcessDocumentOrAttachmentEventArg))]
    [Guid("B1C5B97D-2D99-4AF6-940D-C5D355D276E4")]
    [ProgId("ZentaNor.ProcessDocumentOrAttachmentEventArg")]
    public class ProcessDocumentOrAttachmentEventArg : IProcessDocumentOrAttachmentEventArg
    {
        /// <summary>
        /// documentType defaults to the enum's zero value, stored as 0; the path and both info
        /// objects default to null and isReadOnly to false. Concrete DocumentInfo and
        /// DocumentAttachmentInfo arguments are exposed through their interfaces.
        /// </summary>
        public ProcessDocumentOrAttachmentEventArg(ExtensibilityResult result,
            string filePath = null,
            DocumentType documentType = default,
            DocumentInfo documentInfo = null,
            DocumentAttachmentInfo attachmentInfo = null,
            bool isReadOnly = false)
        {
            Result = (int)result;
            FilePath = filePath;
            DocumentType = (int)documentType;
            DocumentInfo = documentInfo;
            AttachmentInfo = attachmentInfo;
            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Get-only auto-properties can be assigned only in the constructor, so the payload cannot
        /// change after construction.
        /// </summary>
        public int Result { get; }

        /// <summary>
        /// Gets file path.
        /// </summary>
        public string FilePath { get; }

        /// <summary>
        /// Gets file type.
        /// </summary>
        public int DocumentType { get; }

        /// <summary>
        /// Gets the sign if document was opened in read only mode.
        /// </summary>
        public bool IsReadOnly { get; }

        /// <summary>
        /// Gets the document info.
        /// </summary>
        public IDocumentInfo DocumentInfo { get; }

        /// <summary>
        /// Gets the attachment info.
        /// </summary>
        public IDocumentAttachmentInfo AttachmentInfo { get; }

        public override string ToString()
        {
            // DocumentType is qualified with its namespace because the int property of the same
            // name hides the enum inside this class.
            return
                $"{nameof(Result)}: {(ExtensibilityResult)Result}, {nameof(FilePath)}: {FilePath}, {nameof(DocumentType)}: {(Client.COM.Models.DocumentType)DocumentType}, {nameof(DocumentInfo)}: {this.DocumentInfo}, {nameof(AttachmentInfo)}: {AttachmentInfo}, {nameof(IsReadOnly)}: {IsReadOnly}";
        }
    }
}
