/*
 * Mutable description of an attachment to save against a document: target document id, name,
 * description, attachment type and extension. Its ToString prints all five on one line.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("B3B5240C-ADD4-4A15-8663-313906970496")]
    [ProgId("ZentaNor.SaveAttachmentInfo")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ISaveAttachmentInfo))]
	[ComVisible(true)]
    [Serializable]
    public class SaveAttachmentInfo : ISaveAttachmentInfo
    {
        public string DocumentId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string AttachmentType { get; set; }

        public string Extension { get; set; }

        public override string ToString()
        {
            // Fields print in a different order from their declarations, with Extension before
            // Description. Null values print as empty text.
            return $"Document id: {DocumentId}, " +
                   $"Name: {Name}, " +
                $"Extension: {Extension}, " +
                   $"Description: {Description}, " +
                   $"Attachment type : {AttachmentType}";
        }
    }
}
