/*
 * Dispatch event interface for attachment operations. Each method takes a sender and an
 * IAttachmentOperationResultEventArg, matching the SaveAttachmentDialogResultEventHandler and
 * UploadAttachmentResultEventHandler delegates.
 */
using ZentaNor.Client.COM.Helpers;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("4F45790C-3FDA-4162-871D-92E921E2AC6D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISaveAttachmentDialogResultEvents
    {
        [DispId(1)]
        void SaveAttachmentDialogResultEvent(object sender, IAttachmentOperationResultEventArg arg);
        [DispId(2)]
        void UploadAttachmentResultEvent(object sender, IAttachmentOperationResultEventArg arg);
    }
}
