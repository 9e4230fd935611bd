/*
 * Extends ContainersDialogImpl5 with a sixth proxy that handles the fourth version of the extended
 * container selection dialog. The constructor takes all six proxies, hands the first five to the
 * base chain and keeps only the sixth. Showing the dialog and reading its result both go straight
 * to that proxy. ExtendedContainerSelection4ResultEvent subscriptions are also stored on it, so a
 * handler added here is attached to the proxy's own event.
 */
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class ContainersDialogImpl6 : ContainersDialogImpl5, IContainersDialogImpl6
    {
        private readonly IContainersDialogProxy6 containersDialogProxy6;

        public ContainersDialogImpl6(
            IContainersDialogProxy containersDialogProxy,
            IContainersDialogProxy2 containersDialogProxy2,
            IContainersDialogProxy3 containersDialogProxy3,
            IContainersDialogProxy4 containersDialogProxy4,
            IContainersDialogProxy5 containersDialogProxy5,
            IContainersDialogProxy6 containersDialogProxy6
        )
            : base(containersDialogProxy, containersDialogProxy2, containersDialogProxy3, containersDialogProxy4,
                containersDialogProxy5)
        {
            this.containersDialogProxy6 = containersDialogProxy6;
        }

        public event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection4ResultEvent
        {
            add => containersDialogProxy6.ExtendedContainerSelection4ResultEvent += value;
            remove => containersDialogProxy6.ExtendedContainerSelection4ResultEvent -= value;
        }


        /// <summary>
        /// The base implementation runs first, so the proxies held by the earlier levels get the
        /// context before the sixth proxy. Levels 4 to 6 all follow this order, so the newest proxy
        /// is updated last.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            containersDialogProxy6.SetAuthorizationContext(context);
        }

        public void ShowExtendedContainerSelectionDialog4(string dialogTitle, string selectButtonCaption,
            string? cabinetId = null, IProfileAttributesCollection? attributes = null,
            bool allowCabinetSelection = true,
            bool showFileNameEditor = false, string? initialFileName = null,
            string? initialNavigationPath = null,
            IBrowseCabinetsCollection ? cabinetsToShow = null,
            object? parentWindowHandle = null,
            bool hideCollabSpaces = false,
            bool loadEmailProfileAttributes = false,
            bool raiseEvent = true)
        {
            // Every argument, parentWindowHandle included, is forwarded as given. Unlike the third
            // version, this one takes cabinetsToShow and has no showProfileAttributes flag.
            containersDialogProxy6.ShowExtendedContainerSelectionDialog4(dialogTitle, selectButtonCaption, cabinetId,
                attributes, allowCabinetSelection, showFileNameEditor, initialFileName, initialNavigationPath, cabinetsToShow,
                parentWindowHandle, hideCollabSpaces, loadEmailProfileAttributes, raiseEvent);
        }

        public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult4()
        {
            return containersDialogProxy6.CheckExtendedContainerSelectionDialogResult4();
        }
    }
}
