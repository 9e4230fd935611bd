/*
 * Sixth version of the container dialogs, adding a fourth variant of the extended selection
 * dialog. In this variant a collection of cabinets to show takes the place of the
 * showProfileAttributes flag. A sixth implementation object serves it, together with its event and
 * Check call.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("7BEC6538-F308-434E-B875-965A28A0FB77")]
    [ProgId("ZentaNor.ContainersDialog6")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IContainersDialogEvents6))]
    public class ContainersDialog6 : ContainersDialog5, IContainersDialog6
    {
        [ComVisible(false)]
        public IContainersDialogImpl6 ContainersDialogImpl6 { get; set; }

        public ContainersDialog6(IContainersDialogImpl containersDialogImpl, IContainersDialogImpl2 containersDialogImpl2, IContainersDialogImpl3 containersDialogImpl3,
            IContainersDialogImpl4 containersDialogImpl4, IContainersDialogImpl5 containersDialogImpl5, IContainersDialogImpl6 containersDialogImpl6)
            : base(containersDialogImpl, containersDialogImpl2, containersDialogImpl3, containersDialogImpl4, containersDialogImpl5)
        {
            ContainersDialogImpl6 = containersDialogImpl6;
        }

        /// <summary>
        /// Handlers for this variant subscribe here on the sixth implementation, not on the earlier
        /// extended selection events.
        /// </summary>
        public event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection4ResultEvent
        {
            add => ContainersDialogImpl6.ExtendedContainerSelection4ResultEvent += value;
            remove => ContainersDialogImpl6.ExtendedContainerSelection4ResultEvent -= value;
        }

        /// <summary>
        /// Last link of the chain, so implementations one to six all get the context, in order,
        /// from a single call.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            ContainersDialogImpl6.SetAuthorizationContext(context);
        }

        /// <summary>
        /// Uses the same thirteen positions as the third variant, except that position nine now
        /// takes cabinetsToShow instead of the showProfileAttributes bool. A positional COM caller
        /// moving from the third variant must change that argument's type.
        /// </summary>
        public void ShowExtendedContainerSelectionDialog4(
            string dialogTitle,
            string selectButtonCaption,
            string cabinetId = null,
            IProfileAttributesCollection attributes = null,
            bool allowCabinetSelection = true,
            bool showFileNameEditor = false,
            string initialFileName = null,
            string initialNavigationPath = null,
            IBrowseCabinetsCollection cabinetsToShow = null,
            object parentWindowHandle = null,
            bool hideCollabSpaces = false,
            bool loadEmailProfileAttributes = false,
            bool raiseEvent = true)
        {
            ContainersDialogImpl6.ShowExtendedContainerSelectionDialog4(
                dialogTitle,
                selectButtonCaption,
                cabinetId,
                attributes,
                allowCabinetSelection,
                showFileNameEditor,
                initialFileName,
                initialNavigationPath,
                cabinetsToShow,
                parentWindowHandle,
                hideCollabSpaces,
                loadEmailProfileAttributes,
                raiseEvent);
        }

        /// <summary>
        /// Reads the fourth variant's result from the sixth implementation.
        /// </summary>
        public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult4()
        {
            return ContainersDialogImpl6.CheckExtendedContainerSelectionDialogResult4();
        }
    }
}
