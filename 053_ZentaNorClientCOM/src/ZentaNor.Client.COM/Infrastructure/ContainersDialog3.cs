/*
 * Third version of the container dialogs, adding a multi-select dialog and a save-location check,
 * both served by a third implementation object. Each feature has a Show or validate call, a Check
 * call and a result event. The events come through this version's own event source interface.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("44DC25D7-0709-491A-890C-13ED833E04BF")]
    [ProgId("ZentaNor.ContainersDialog3")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IContainersDialogEvents3))]
    public class ContainersDialog3 : ContainersDialog2, IContainersDialog3
    {
        [ComVisible(false)]
        public IContainersDialogImpl3 ContainersDialogImpl3 { get; set; }

        public ContainersDialog3(IContainersDialogImpl containersDialogImpl, IContainersDialogImpl2 containersDialogImpl2, IContainersDialogImpl3 containersDialogImpl3)
            : base(containersDialogImpl, containersDialogImpl2)
        {
            ContainersDialogImpl3 = containersDialogImpl3;
        }

        /// <summary>
        /// Both events of this version subscribe on the third implementation, not on the earlier
        /// ones.
        /// </summary>
        public event MultipleSelectionDialogEventHandler MultipleSelectionDialogResultEvent
        {
            add => ContainersDialogImpl3.MultipleSelectionDialogResultEvent += value;
            remove => ContainersDialogImpl3.MultipleSelectionDialogResultEvent -= value;
        }

        public event ValidateContainersForSavingEventHandler ValidateContainersForSavingResultEvent
        {
            add => ContainersDialogImpl3.ValidateContainersForSavingResultEvent += value;
            remove => ContainersDialogImpl3.ValidateContainersForSavingResultEvent -= value;
        }

        /// <summary>
        /// Chains through the second version's override, so the context reaches the first, second
        /// and third implementations in that order.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            ContainersDialogImpl3.SetAuthorizationContext(context);
        }

        public IMultipleSelectionDialogResult CheckMultipleSelectionDialogResult()
        {
            return ContainersDialogImpl3.CheckMultipleSelectionDialogResult();
        }

        /// <summary>
        /// notSelectableContainers and filterByCabinets have no defaults and are passed as given,
        /// nulls included. The title and caption default to English text when a COM caller omits
        /// them.
        /// </summary>
        public void ShowMultipleSelectionDialog(string cabinetToNavigateId, IIntegerCollection notSelectableContainers, IStringCollection filterByCabinets,
            bool getCabinetProfileAttributes = false, string title = "Select locations", string mainButtonCaption = "Ok", object parentWindowHandle = null, bool raiseEvent = true)
        {
            ContainersDialogImpl3.ShowMultipleSelectionDialog(cabinetToNavigateId, notSelectableContainers, filterByCabinets,
                getCabinetProfileAttributes, title, mainButtonCaption, parentWindowHandle, raiseEvent);
        }

        public IValidateContainersForSavingResult CheckValidateContainersForSavingResult()
        {
            return ContainersDialogImpl3.CheckValidateContainersForSavingResult();
        }

        /// <summary>
        /// Hands the locations and the useCabinetProfile flag to the third implementation. The
        /// matching Check call and result event are also served by that implementation.
        /// </summary>
        public void ValidateContainersForSaving(ILocationInfoCollection locations, bool useCabinetProfile,
            string dialogTitle = "Save", string mainButtonCaption = "Ok", object parentWindowHandle = null, bool raiseEvent = true)
        {
            ContainersDialogImpl3.ValidateContainersForSaving(locations, useCabinetProfile, dialogTitle, mainButtonCaption, parentWindowHandle, raiseEvent);
        }
    }
}
