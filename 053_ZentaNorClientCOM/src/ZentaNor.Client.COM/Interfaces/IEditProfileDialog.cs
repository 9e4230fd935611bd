/*
 * Three related contracts for the profile-editing dialog. IEditProfileDialog is the COM-visible
 * contract. IEditProfileDialogProxy is a managed mirror that carries journal attributes and a
 * nullable native window handle. IEditProfileDialogImpl adds the result event to the COM contract.
 * Callers set an authorization context, call Show with a document id and optional attributes, and
 * obtain the outcome through CheckResult or EditProfileResultEvent.
 */
using ZentaNor.Client.COM.Helpers;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("C385596A-382E-4079-BEDB-6BBE332529A9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEditProfileDialog
    {
        [DispId(1)]
        void SetAuthorizationContext(IAuthorizationContext context);

        [DispId(2)]
        IEditProfileResult CheckResult();

        /// <summary>
        /// For COM callers the parent window handle is typed object. Attributes, handle and
        /// raiseEvent may all be omitted.
        /// </summary>
        [DispId(3)]
        void Show(string docID,
            IProfileAttributesCollection attributes = null,
            object parentWindowHandle = null,
            bool raiseEvent = true);
    }

    public interface IEditProfileDialogProxy
    {
        event EditProfileEventHandler EditProfileResultEvent;

        void SetAuthorizationContext(IAuthorizationContext context);
        IEditProfileResult CheckResult();
        [JournalMethod]
        void Show([JournalParameter(Name = "doc id")]string docID,
            IProfileAttributesCollection attributes = null,
            [JournalParameter(Name = "parent window")]nint? parentWindowHandle = null, bool raiseEvent = true);
    }

    public interface IEditProfileDialogImpl : IEditProfileDialog
    {
        event EditProfileEventHandler EditProfileResultEvent;
    }
}
