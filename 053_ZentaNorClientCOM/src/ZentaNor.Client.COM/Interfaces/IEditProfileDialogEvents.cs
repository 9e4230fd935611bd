/*
 * Outgoing dispatch interface for the first profile dialog. Its single callback at dispatch id 1
 * delivers the sender and an IEditProfileEventArg.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("1AE37D19-F377-4298-B2E3-59A94F7DE6E5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEditProfileDialogEvents
    {
        [DispId(1)]
        void EditProfileResultEvent(object sender, IEditProfileEventArg arg);
    }
}
