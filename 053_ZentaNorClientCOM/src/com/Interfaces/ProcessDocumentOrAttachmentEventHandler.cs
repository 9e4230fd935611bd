/*
 * Handler receiving an IProcessDocumentOrAttachmentEventArg together with its sender.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(false)]
    public delegate void ProcessDocumentOrAttachmentEventHandler(object sender, IProcessDocumentOrAttachmentEventArg arg);
}
