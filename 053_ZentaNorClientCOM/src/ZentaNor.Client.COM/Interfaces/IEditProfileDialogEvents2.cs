/*
 * Outgoing dispatch interface for the second profile dialog. Its single callback,
 * EditProfileResultEvent2, delivers IEditProfileEventArg2, which has no profile attributes.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("B52D34C3-A33C-48CE-996D-35585C214E62")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEditProfileDialogEvents2
    {
        [DispId(1)]
        void EditProfileResultEvent2(object sender, IEditProfileEventArg2 arg);
    }
}
