/*
 * Outcome of closing a document attachment. InitializeResult stores the result code, the
 * attachment info and the attachment path, and then sets ResultReady for COM callers that read the
 * object.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("19c3066c-89bb-4031-8a97-40c4cf5246b3")]
    [ProgId("ZentaNor.CloseDocumentAttachmentResult")]
    [ComDefaultInterface(typeof(Interfaces.ICloseDocumentAttachmentResult))]
    public class CloseDocumentAttachmentResult : BaseOperationResult, Interfaces.ICloseDocumentAttachmentResult
    {
        [DispId(3)]
        public Interfaces.IDocumentAttachmentInfo AttachmentInfo { get; private set; }

        [DispId(4)]
        public string AttachmentPath { get; private set; }

        public void InitializeResult(ExtensibilityResult result,
            Interfaces.IDocumentAttachmentInfo attachmentInfo,
            string attachmentPath)
        {
            // The path is kept separately from AttachmentInfo, so it stays available even when the
            // info is null.
            Result = (int) result;
            AttachmentInfo = attachmentInfo;
            AttachmentPath = attachmentPath;
            SetResultReadyState();
        }

        public override string ToString()
        {
            // AttachmentInfo is read null-conditionally, so a null attachment leaves its fields
            // empty. Result prints as a raw integer.
            return
                $"ResultReady: {ResultReady}, Result: {Result}, Name: {AttachmentInfo?.Name}, DocumentID: {AttachmentInfo?.DocumentId}, AttachmentType: {AttachmentInfo?.AttachmentType}, DocumentDescription: {AttachmentInfo?.Description}, AttachmentPath: {AttachmentPath}";
        }
    }
}
