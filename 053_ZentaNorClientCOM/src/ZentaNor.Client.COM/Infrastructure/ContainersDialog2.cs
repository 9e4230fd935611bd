/*
 * Second version of the container dialogs, adding the extended selection dialog, with cabinet
 * selection and a file-name editor, on a second implementation object. It declares its own event
 * source interface, so COM clients can subscribe to the extended selection event alongside the
 * first-version events.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("BFF7A0F1-5FE9-4B24-93C7-E155C8B1A007")]
    [ProgId("ZentaNor.ContainersDialog2")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IContainersDialogEvents2))]
    public class ContainersDialog2 : ContainersDialog, IContainersDialog2
    {
        [ComVisible(false)]
        public IContainersDialogImpl2 ContainersDialogImpl2 { get; set; }

        public ContainersDialog2(IContainersDialogImpl containersDialogImpl, IContainersDialogImpl2 containersDialogImpl2)
            : base(containersDialogImpl)
        {
            ContainersDialogImpl2 = containersDialogImpl2;
        }

        public event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelectionResultEvent
        {
            add => ContainersDialogImpl2.ExtendedContainerSelectionResultEvent += value;
            remove => ContainersDialogImpl2.ExtendedContainerSelectionResultEvent -= value;
        }

        /// <summary>
        /// Calls the base first, so the context reaches the first implementation and then the
        /// second. Dropping either call would leave that implementation without the context while
        /// the other one has it.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            ContainersDialogImpl2.SetAuthorizationContext(context);
        }

        /// <summary>
        /// Eleven arguments pass through in the same order. Keep that order aligned with the
        /// implementation's signature: adjacent bools such as allowCabinetSelection and
        /// showFileNameEditor would swap without any error.
        /// </summary>
        public void ShowExtendedContainerSelectionDialog(
            string dialogTitle,
            string selectButtonCaption,
            string cabinetId = null,
            IProfileAttributesCollection attributes = null,
            bool allowCabinetSelection = true,
            bool showFileNameEditor = false,
            string initialFileName = null,
            string initialNavigationPath = null,
            bool showProfileAttributes = true,
            object parentWindowHandle = null,
            bool raiseEvent = true)
        {
            ContainersDialogImpl2.ShowExtendedContainerSelectionDialog(
                dialogTitle,
                selectButtonCaption,
                cabinetId,
                attributes,
                allowCabinetSelection,
                showFileNameEditor,
                initialFileName,
                initialNavigationPath,
                showProfileAttributes,
                parentWindowHandle,
                raiseEvent);
        }

        /// <summary>
        /// Returns what the second implementation reports for the extended dialog; the first
        /// version's Check calls still go to the first implementation.
        /// </summary>
        public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult()
        {
            return ContainersDialogImpl2.CheckExtendedContainerSelectionDialogResult();
        }
    }
}
