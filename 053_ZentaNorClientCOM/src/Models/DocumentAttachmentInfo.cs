/*
 * Plain data holder for one document attachment, exposed to COM clients only through
 * IDocumentAttachmentInfo, with settable string properties and a one-line text summary.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentAttachmentInfo))]
    [Guid("789F77E9-6ED1-4F3A-82AB-5CD57B6451D0")]
    [ComVisible(true)]
    [ProgId("ZentaNor.DocumentAttachmentInfo")]
    public class DocumentAttachmentInfo : IDocumentAttachmentInfo
    {
        public string DocumentId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string AttachmentType { get; set; }
        
        /// <summary>
        /// A null property appears as empty text in the summary, because string interpolation
        /// renders null as an empty string.
        /// </summary>
        public override string ToString()
        {
            return $"Document id: {DocumentId}, Name: {Name}, Description: {Description}, Attachment type : {AttachmentType}";
        }
    }
}
