/*
 * Extends ContainersDialogImpl3 with a fourth proxy for the second versions of two dialogs, the
 * multiple selection dialog and the extended container selection dialog. Each Show and Check pair
 * and both events forward only to that proxy, while the first three proxies go to the base.
 * Results arrive either through the matching event, whose handlers are stored on the proxy, or by
 * calling the matching Check method.
 */
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class ContainersDialogImpl4 : ContainersDialogImpl3, IContainersDialogImpl4
    {
        private readonly IContainersDialogProxy4 containersDialogProxy4;

        public ContainersDialogImpl4(
            IContainersDialogProxy containersDialogProxy,
            IContainersDialogProxy2 containersDialogProxy2,
            IContainersDialogProxy3 containersDialogProxy3,
            IContainersDialogProxy4 containersDialogProxy4)
            : base(containersDialogProxy, containersDialogProxy2, containersDialogProxy3)
        {
            this.containersDialogProxy4 = containersDialogProxy4;
        }

        public event MultipleSelectionDialogEventHandler MultipleSelectionDialog2ResultEvent
        {
            add => containersDialogProxy4.MultipleSelectionDialog2ResultEvent += value;
            remove => containersDialogProxy4.MultipleSelectionDialog2ResultEvent -= value;
        }

        public event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection2ResultEvent
        {
            add => containersDialogProxy4.ExtendedContainerSelection2ResultEvent += value;
            remove => containersDialogProxy4.ExtendedContainerSelection2ResultEvent -= value;
        }


        /// <summary>
        /// The inherited implementation receives the context before the fourth proxy does.
        /// ContainersDialogImpl5 and ContainersDialogImpl6 call this override through base before
        /// updating their own proxies.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            containersDialogProxy4.SetAuthorizationContext(context);
        }

        /// <summary>
        /// Without explicit arguments, the dialog is titled "Select locations" with an "Ok" button.
        /// parentWindowHandle, notSelectableContainers and filterByCabinets are forwarded to the
        /// proxy unchanged.
        /// </summary>
        public void ShowMultipleSelectionDialog2(string cabinetToNavigateId, IIntegerCollection notSelectableContainers,
            IStringCollection filterByCabinets, bool getCabinetProfileAttributes = false,
            string title = "Select locations", string mainButtonCaption = "Ok", object parentWindowHandle = null,
            bool hideCollabSpaces = false, bool raiseEvent = true)
        {
            containersDialogProxy4.ShowMultipleSelectionDialog2(cabinetToNavigateId, notSelectableContainers,
                filterByCabinets, getCabinetProfileAttributes, title, mainButtonCaption, parentWindowHandle,
                hideCollabSpaces, raiseEvent);
        }

        public IMultipleSelectionDialogResult CheckMultipleSelectionDialogResult2()
        {
            return containersDialogProxy4.CheckMultipleSelectionDialogResult2();
        }

        public void ShowExtendedContainerSelectionDialog2(string dialogTitle, string selectButtonCaption,
            string? cabinetId = null, IProfileAttributesCollection? attributes = null,
            bool allowCabinetSelection = true,
            bool showFileNameEditor = false, string? initialFileName = null,
            string? initialNavigationPath = null,
            bool showProfileAttributes = true,
            object? parentWindowHandle = null,
            bool hideCollabSpaces = false,
            bool raiseEvent = true)
        {
            // All arguments reach the proxy in their declared order, and showProfileAttributes
            // defaults to true.
            containersDialogProxy4.ShowExtendedContainerSelectionDialog2(dialogTitle, selectButtonCaption, cabinetId,
                attributes, allowCabinetSelection, showFileNameEditor, initialFileName, initialNavigationPath,
                showProfileAttributes, parentWindowHandle, hideCollabSpaces, raiseEvent);
        }

        public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult2()
        {
            return containersDialogProxy4.CheckExtendedContainerSelectionDialogResult2();
        }
    }
}
