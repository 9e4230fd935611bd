/*
 * Fourth version of the container dialogs, adding second variants of the multi-select and extended
 * selection dialogs that take a hideCollabSpaces flag, served by a fourth implementation object.
 * The earlier variants remain available through the base classes. Each variant's Show call, Check
 * call and event go to that variant's own implementation, so a result is read through the members
 * of the same variant that opened the dialog.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("88AA00B5-933C-4B2E-9BBB-F82F3ECD045C")]
    [ProgId("ZentaNor.ContainersDialog4")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IContainersDialogEvents4))]
    public class ContainersDialog4 : ContainersDialog3, IContainersDialog4
    {
        [ComVisible(false)]
        public IContainersDialogImpl4 ContainersDialogImpl4 { get; set; }

        public ContainersDialog4(IContainersDialogImpl containersDialogImpl, IContainersDialogImpl2 containersDialogImpl2, IContainersDialogImpl3 containersDialogImpl3,
            IContainersDialogImpl4 containersDialogImpl4)
            : base(containersDialogImpl, containersDialogImpl2, containersDialogImpl3)
        {
            ContainersDialogImpl4 = containersDialogImpl4;
        }

        /// <summary>
        /// Uses the same delegate type as the first multi-select event, but it is a separate event
        /// on the fourth implementation, so handlers on MultipleSelectionDialogResultEvent are not
        /// attached here.
        /// </summary>
        public event MultipleSelectionDialogEventHandler MultipleSelectionDialog2ResultEvent
        {
            add => ContainersDialogImpl4.MultipleSelectionDialog2ResultEvent += value;
            remove => ContainersDialogImpl4.MultipleSelectionDialog2ResultEvent -= value;
        }

        public event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection2ResultEvent
        {
            add => ContainersDialogImpl4.ExtendedContainerSelection2ResultEvent += value;
            remove => ContainersDialogImpl4.ExtendedContainerSelection2ResultEvent -= value;
        }

        /// <summary>
        /// Chains through all the earlier overrides, so the context reaches implementations one to
        /// four in order.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            ContainersDialogImpl4.SetAuthorizationContext(context);
        }

        /// <summary>
        /// hideCollabSpaces sits just before raiseEvent, which is a change from the first variant.
        /// A positional COM caller that passes a bool where raiseEvent used to be now sets
        /// hideCollabSpaces instead.
        /// </summary>
        public void ShowMultipleSelectionDialog2(string cabinetToNavigateId, IIntegerCollection notSelectableContainers, IStringCollection filterByCabinets,
            bool getCabinetProfileAttributes = false, string title = "Select locations", string mainButtonCaption = "Ok", object parentWindowHandle = null, bool hideCollabSpaces = false, bool raiseEvent = true)
        {
            ContainersDialogImpl4.ShowMultipleSelectionDialog2(cabinetToNavigateId, notSelectableContainers, filterByCabinets,
                getCabinetProfileAttributes, title, mainButtonCaption, parentWindowHandle, hideCollabSpaces, raiseEvent);
        }

        public IMultipleSelectionDialogResult CheckMultipleSelectionDialogResult2()
        {
            return ContainersDialogImpl4.CheckMultipleSelectionDialogResult2();
        }

        /// <summary>
        /// Takes the extended dialog's eleven arguments plus hideCollabSpaces, again placed just
        /// before raiseEvent, and passes all twelve in order to the fourth implementation.
        /// </summary>
        public void ShowExtendedContainerSelectionDialog2(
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
            bool raiseEvent = true)
        {
            ContainersDialogImpl4.ShowExtendedContainerSelectionDialog2(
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
                raiseEvent);
        }

        /// <summary>
        /// Reports the result of ShowExtendedContainerSelectionDialog2 from the fourth
        /// implementation.
        /// </summary>
        public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult2()
        {
            return ContainersDialogImpl4.CheckExtendedContainerSelectionDialogResult2();
        }
    }
}
