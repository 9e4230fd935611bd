/*
 * Immutable event payload that pairs an attachment operation's result code with its attachment
 * info. Both values are set once in the constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("731A3981-D4AC-4762-85FE-DDF648EE564C")]
    [ProgId("ZentaNor.AttachmentOperationResultEventArg")]
    [ComDefaultInterface(typeof(Interfaces.IAttachmentOperationResultEventArg))]
    public class AttachmentOperationResultEventArg : Interfaces.IAttachmentOperationResultEventArg
    {
        public AttachmentOperationResultEventArg(ExtensibilityResult result,
            Interfaces.ISaveAttachmentInfo attachmentInfo)
        {
            // The enum is narrowed to an int because Result is exposed to COM as a number.
            Result = (int) result;
            AttachmentInfo = attachmentInfo;
        }

        public int Result { get; private set; }
        public Interfaces.ISaveAttachmentInfo AttachmentInfo { get; private set; }
    }
}
