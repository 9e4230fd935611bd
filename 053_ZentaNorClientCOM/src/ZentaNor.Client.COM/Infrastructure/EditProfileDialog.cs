/*
 * Exposes a profile-editing dialog to COM. Show passes a document ID and optional attributes to
 * the Impl, and the outcome is reported through EditProfileResultEvent or read from CheckResult.
 * All members forward to an IEditProfileDialogImpl, which owns the handlers and any result state.
 * COM sinks attach through IEditProfileDialogEvents.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Helpers;
    using Extensibility.Helpers;
    using Interfaces;

    [Guid("E81FC4E4-1950-436D-B2F7-B231DC4839EB")]
    [ProgId("ZentaNor.EditProfileDialog")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IEditProfileDialogEvents))]
    public class EditProfileDialog : StandardOleMarshalObject, IEditProfileDialog
    {
        /// <summary>
        /// Hidden from COM, set only by the constructor here, and used by every member.
        /// </summary>
        [ComVisible(false)]
        public IEditProfileDialogImpl EditProfileDialogImpl { get; set; }

        public EditProfileDialog(IEditProfileDialogImpl editProfileDialogImpl)
        {
            EditProfileDialogImpl = editProfileDialogImpl;
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            EditProfileDialogImpl.SetAuthorizationContext(context);
        }

        public event EditProfileEventHandler EditProfileResultEvent
        {
            // Handlers are stored on the Impl, so the Impl decides when and on which thread they
            // run.
            add => EditProfileDialogImpl.EditProfileResultEvent += value;
            remove => EditProfileDialogImpl.EditProfileResultEvent -= value;
        }

        public IEditProfileResult CheckResult()
        {
            return EditProfileDialogImpl.CheckResult();
        }

        /// <summary>
        /// attributes, parentWindowHandle and raiseEvent are optional only for C# callers of the
        /// class type. All four arguments are forwarded unchanged.
        /// </summary>
        public void Show(string docID, IProfileAttributesCollection attributes = null, object parentWindowHandle = null, bool raiseEvent = true)
        {
            EditProfileDialogImpl.Show(docID, attributes, parentWindowHandle, raiseEvent);
        }

        [ComRegisterFunction]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Register(Type t)
        {
            try
            {
                RegAsmHelper.RegasmRegisterLocalServer(t);
            }
            catch (Exception e)
            {
                TraceHelper.TraceInfo(e.Message);
                throw;
            }
        }

        [ComUnregisterFunction]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Unregister(Type t)
        {
            try
            {
                RegAsmHelper.RegasmUnregisterLocalServer(t);
            }
            catch (Exception e)
            {
                TraceHelper.TraceInfo(e.Message);
                throw;
            }
        }
    }
}
