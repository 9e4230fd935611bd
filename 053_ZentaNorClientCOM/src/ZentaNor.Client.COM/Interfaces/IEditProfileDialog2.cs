/*
 * Second-generation profile-dialog contracts with two entry points: ShowAsync, which returns
 * nothing, and Show, which returns IEditProfileResult2 directly. Neither method takes an attribute
 * collection. The proxy mirrors both methods with journal attributes and nullable native handles.
 * The implementation interface exposes its event as EditProfileResultEvent2, while the proxy names
 * its event EditProfileResultEvent.
 */
using ZentaNor.Client.COM.Helpers;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("715A3D44-8A64-456A-90F9-2BC81626E3B2")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEditProfileDialog2
    {
        [DispId(1)]
        void SetAuthorizationContext(IAuthorizationContext context);

        [DispId(2)]
        IEditProfileResult2 CheckResult();

        /// <summary>
        /// Because ShowAsync has no return value, callers learn its outcome through CheckResult or
        /// the result event.
        /// </summary>
        [DispId(3)]
        void ShowAsync(string docID, object parentWindowHandle = null, bool raiseEvent = true);

        [DispId(4)]
        IEditProfileResult2 Show(string docID, object parentWindowHandle = null);
    }

    public interface IEditProfileDialogProxy2
    {
        event EditProfileEventHandler2 EditProfileResultEvent;

        void SetAuthorizationContext(IAuthorizationContext context);
        IEditProfileResult2 CheckResult();
        [JournalMethod]
        void ShowAsync([JournalParameter(Name = "doc id")]string docID, [JournalParameter(Name = "parent window")]nint? parentWindowHandle = null, bool raiseEvent = true);
        [JournalMethod]
        IEditProfileResult2 Show([JournalParameter(Name = "doc id")]string docID, [JournalParameter(Name = "parent window")]nint? parentWindowHandle = null);
    }

    public interface IEditProfileDialogImpl2 : IEditProfileDialog2
    {
        /// <summary>
        /// The trailing 2 matches the callback name in IEditProfileDialogEvents2.
        /// </summary>
        event EditProfileEventHandler2 EditProfileResultEvent2;
    }
}
