/*
 * Exposes a profile attributes dialog to COM. It forwards every member, including the accessors of
 * ProfileSelectionResultEvent, to one injected implementation that holds the handlers and supplies
 * the result that CheckResult returns.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("FF4C1BBC-A6FD-4505-8FCE-212B60757BB6")]
    [ProgId("ZentaNor.ProfileAttributesDialog")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IProfileAttributesDialogEvents))]
    public class ProfileAttributesDialog : StandardOleMarshalObject, IProfileAttributesDialog
    {
        /// <summary>
        /// Hidden from COM. Replacing it through the setter leaves earlier event handlers attached
        /// to the old implementation.
        /// </summary>
        [ComVisible(false)]
        public IProfileAttributesDialogImpl ProfileAttributesDialogImpl { get; set; }

        public ProfileAttributesDialog(IProfileAttributesDialogImpl profileAttributesDialogImpl)
        {
            ProfileAttributesDialogImpl = profileAttributesDialogImpl;
        }

        public event ProfileSelectionResultEventHandler ProfileSelectionResultEvent
        {
            add => ProfileAttributesDialogImpl.ProfileSelectionResultEvent += value;
            remove => ProfileAttributesDialogImpl.ProfileSelectionResultEvent -= value;
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            ProfileAttributesDialogImpl.SetAuthorizationContext(context);
        }

        public IProfileSelectionResult CheckResult()
        {
            return ProfileAttributesDialogImpl.CheckResult();
        }

        /// <summary>
        /// cabinetId is the only required argument. attributes defaults to null and
        /// workspaceOrganizingAttributesOnly to true, and every value, defaults included, is handed
        /// to the implementation unchanged.
        /// </summary>
        public void Show(string cabinetId, IProfileAttributesCollection attributes = null, bool showProfileTemplates = false, bool workspaceOrganizingAttributesOnly = true, object parentWindowHandle = null, bool raiseEvent = true)
        {
            ProfileAttributesDialogImpl.Show(cabinetId, attributes, showProfileTemplates, workspaceOrganizingAttributesOnly, parentWindowHandle, raiseEvent);
        }
    }
}
