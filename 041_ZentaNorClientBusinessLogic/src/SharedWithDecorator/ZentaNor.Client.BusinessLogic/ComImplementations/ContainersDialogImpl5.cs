/*
 * Extends ContainersDialogImpl4 with a fifth proxy for the third version of the extended container
 * selection dialog, which adds a loadEmailProfileAttributes flag to the second version's
 * parameters. The constructor hands the first four proxies to the base. The dialog, its result
 * check and ExtendedContainerSelection3ResultEvent go only to the fifth proxy.
 */
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class ContainersDialogImpl5 : ContainersDialogImpl4, IContainersDialogImpl5
    {
        private readonly IContainersDialogProxy5 containersDialogProxy5;

        public ContainersDialogImpl5(
            IContainersDialogProxy containersDialogProxy,
            IContainersDialogProxy2 containersDialogProxy2,
            IContainersDialogProxy3 containersDialogProxy3,
            IContainersDialogProxy4 containersDialogProxy4,
            IContainersDialogProxy5 containersDialogProxy5
        )
            : base(containersDialogProxy, containersDialogProxy2, containersDialogProxy3, containersDialogProxy4)
        {
            this.containersDialogProxy5 = containersDialogProxy5;
        }

        public event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection3ResultEvent
        {
            add => containersDialogProxy5.ExtendedContainerSelection3ResultEvent += value;
            remove => containersDialogProxy5.ExtendedContainerSelection3ResultEvent -= value;
        }


        /// <summary>
        /// The base runs first, so the proxies held by ContainersDialogImpl4 and its bases get the
        /// context before the fifth proxy. ContainersDialogImpl6 updates its own proxy after this
        /// returns.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            containersDialogProxy5.SetAuthorizationContext(context);
        }

        public void ShowExtendedContainerSelectionDialog3(string dialogTitle, string selectButtonCaption,
            string? cabinetId = null, IProfileAttributesCollection? attributes = null,
            bool allowCabinetSelection = true,
            bool showFileNameEditor = false, string? initialFileName = null,
            string? initialNavigationPath = null,
            bool showProfileAttributes = true,
            object? parentWindowHandle = null,
            bool hideCollabSpaces = false,
            bool loadEmailProfileAttributes = false,
            bool raiseEvent = true)
        {
            // Arguments reach the proxy unchanged and in declared order, parentWindowHandle
            // included. loadEmailProfileAttributes stays false unless the caller sets it.
            containersDialogProxy5.ShowExtendedContainerSelectionDialog3(dialogTitle, selectButtonCaption, cabinetId,
                attributes, allowCabinetSelection, showFileNameEditor, initialFileName, initialNavigationPath,
                showProfileAttributes, parentWindowHandle, hideCollabSpaces, loadEmailProfileAttributes, raiseEvent);
        }

        /// <summary>
        /// Reads the third-version result from the fifth proxy only. The second-version result is
        /// still available through the inherited CheckExtendedContainerSelectionDialogResult2.
        /// </summary>
        public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult3()
        {
            return containersDialogProxy5.CheckExtendedContainerSelectionDialogResult3();
        }
    }
}
