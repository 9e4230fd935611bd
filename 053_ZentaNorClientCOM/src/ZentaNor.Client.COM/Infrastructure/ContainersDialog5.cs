/*
 * Fifth version of the container dialogs, adding a third variant of the extended selection dialog
 * with a loadEmailProfileAttributes flag. A fifth implementation object serves it, together with
 * its own result event and Check call, and all earlier members are inherited unchanged.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("4D32B137-A40A-4D55-B4A4-EBB2D7D96CF7")]
    [ProgId("ZentaNor.ContainersDialog5")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IContainersDialogEvents5))]
    public class ContainersDialog5 : ContainersDialog4, IContainersDialog5
    {
        [ComVisible(false)]
        public IContainersDialogImpl5 ContainersDialogImpl5 { get; set; }

        public ContainersDialog5(IContainersDialogImpl containersDialogImpl, IContainersDialogImpl2 containersDialogImpl2, IContainersDialogImpl3 containersDialogImpl3,
            IContainersDialogImpl4 containersDialogImpl4, IContainersDialogImpl5 containersDialogImpl5)
            : base(containersDialogImpl, containersDialogImpl2, containersDialogImpl3, containersDialogImpl4)
        {
            ContainersDialogImpl5 = containersDialogImpl5;
        }

        /// <summary>
        /// Shares the extended selection delegate type with the earlier variants, but it is a
        /// separate event on the fifth implementation.
        /// </summary>
        public event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection3ResultEvent
        {
            add => ContainersDialogImpl5.ExtendedContainerSelection3ResultEvent += value;
            remove => ContainersDialogImpl5.ExtendedContainerSelection3ResultEvent -= value;
        }

        /// <summary>
        /// Chains through every earlier override, so implementations one to five get the context in
        /// order.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            ContainersDialogImpl5.SetAuthorizationContext(context);
        }

        /// <summary>
        /// Thirteen arguments: the twelve of the second variant plus loadEmailProfileAttributes,
        /// inserted after hideCollabSpaces and before raiseEvent. Positional callers must follow
        /// this order, because a bool meant for raiseEvent in the twelfth position would set
        /// loadEmailProfileAttributes instead.
        /// </summary>
        public void ShowExtendedContainerSelectionDialog3(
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
            bool hideCollabSpaces = false,
            bool loadEmailProfileAttributes = false,
            bool raiseEvent = true)
        {
            ContainersDialogImpl5.ShowExtendedContainerSelectionDialog3(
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
                hideCollabSpaces,
                loadEmailProfileAttributes,
                raiseEvent);
        }

        /// <summary>
        /// Reads the result of the third variant only; the earlier extended dialogs keep their own
        /// Check calls.
        /// </summary>
        public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult3()
        {
            return ContainersDialogImpl5.CheckExtendedContainerSelectionDialogResult3();
        }
    }
}
