/*
 * Reports a save-attachment operation to COM callers. The object is created empty, and
 * InitializeResult stores the result code and the attachment info and then sets ResultReady.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("1214E9F3-2DD7-4972-965D-9A751238CF53")]
    [ProgId("ZentaNor.AttachmentOperationResult")]
    [ComDefaultInterface(typeof(Interfaces.IAttachmentOperationResult))]
    public class AttachmentOperationResult : BaseOperationResult, Interfaces.IAttachmentOperationResult
    {
        public Interfaces.ISaveAttachmentInfo AttachmentInfo { get; private set; }

        public void InitializeResult(ExtensibilityResult result, Interfaces.ISaveAttachmentInfo attachmentInfo)
        {
            Result = (int) result;
            AttachmentInfo = attachmentInfo;
            SetResultReadyState();
        }

        public override string ToString()
        {
            // Every AttachmentInfo access is null-conditional, so a null attachment prints empty
            // fields instead of throwing. Result is printed as the raw integer, not the enum name.
            return
                $"ResultReady: {ResultReady}, Result: {Result}, Name: {AttachmentInfo?.Name}, Extension: {AttachmentInfo?.Extension}, DocumentID: {AttachmentInfo?.DocumentId}, AttachmentType: {AttachmentInfo?.AttachmentType}, DocumentDescription: {AttachmentInfo?.Description}";
        }
    }
}
