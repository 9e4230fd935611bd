/*
 * Immutable event payload holding the same result code, attachment info and attachment path as
 * CloseDocumentAttachmentResult, set once in the constructor. Unlike that class it has no ready
 * flag and no ToString override, so printing it gives only the type name.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("a059f15d-73e4-474f-bc9a-60eea07f82b2")]
    [ProgId("ZentaNor.CloseDocumentAttachmentResultEventArg")]
    [ComDefaultInterface(typeof(Interfaces.ICloseDocumentAttachmentResultEventArg))]
    public class CloseDocumentAttachmentResultEventArg : Interfaces.ICloseDocumentAttachmentResultEventArg
    {
        public CloseDocumentAttachmentResultEventArg(ExtensibilityResult result,
            Interfaces.IDocumentAttachmentInfo attachmentInfo, string attachmentPath)
        {
            Result = (int) result;
            AttachmentInfo = attachmentInfo;
            AttachmentPath = attachmentPath;
        }

        public int Result { get; private set; }
        public Interfaces.IDocumentAttachmentInfo AttachmentInfo { get; private set; }
        public string AttachmentPath { get; private set; }
    }
}
