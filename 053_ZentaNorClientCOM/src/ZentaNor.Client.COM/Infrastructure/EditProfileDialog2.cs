/*
 * A second profile-editing COM class; it does not derive from EditProfileDialog and uses its own
 * IEditProfileDialogImpl2. ShowAsync reports its outcome through EditProfileResultEvent or
 * CheckResult, while Show returns IEditProfileResult2 directly. Neither show method takes an
 * attributes argument. Sinks connect through IEditProfileDialogEvents2.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Helpers;
    using Extensibility.Helpers;
    using Interfaces;

    [Guid("B6AC9BBB-6186-4BF2-92A4-0A83896E593D")]
    [ProgId("ZentaNor.EditProfileDialog2")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IEditProfileDialogEvents2))]
    public class EditProfileDialog2 : StandardOleMarshalObject, IEditProfileDialog2
    {
        /// <summary>
        /// Hidden from COM and the single target of every member. A null value makes each call
        /// throw NullReferenceException.
        /// </summary>
        [ComVisible(false)]
        public IEditProfileDialogImpl2 EditProfileDialogImpl2 { get; set; }

        public EditProfileDialog2(IEditProfileDialogImpl2 editProfileDialogImpl2)
        {
            EditProfileDialogImpl2 = editProfileDialogImpl2;
        }

        /// <summary>
        /// Published under the same name as in EditProfileDialog, but bound to the Impl's
        /// EditProfileResultEvent2 with handler type EditProfileEventHandler2.
        /// </summary>
        public event EditProfileEventHandler2 EditProfileResultEvent
        {
            add => EditProfileDialogImpl2.EditProfileResultEvent2 += value;
            remove => EditProfileDialogImpl2.EditProfileResultEvent2 -= value;
        }

        public IEditProfileResult2 CheckResult()
        {
            return EditProfileDialogImpl2.CheckResult();
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            EditProfileDialogImpl2.SetAuthorizationContext(context);
        }

        /// <summary>
        /// docID, parentWindowHandle and raiseEvent go to the Impl unchanged.
        /// </summary>
        public void ShowAsync(string docID, object parentWindowHandle = null, bool raiseEvent = true)
        {
            EditProfileDialogImpl2.ShowAsync(docID, parentWindowHandle, raiseEvent);
        }

        /// <summary>
        /// Has no raiseEvent argument; the result is the Impl's return value.
        /// </summary>
        public IEditProfileResult2 Show(string docID, object parentWindowHandle = null)
        {
            return EditProfileDialogImpl2.Show(docID, parentWindowHandle);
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
