/*
 * Adds multiple location selection and validation of containers for saving on top of the extended
 * containers dialog, routing both through a third proxy. Each operation has a start method with a
 * raiseEvent flag, a matching Check...Result method and a forwarded event, all bound to that
 * proxy. The first two proxies go to the ContainersDialogImpl2 constructor, so the inherited
 * dialog calls keep their own proxies.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations;

public class ContainersDialogImpl3 : ContainersDialogImpl2, IContainersDialogImpl3
{
    /// <summary>
    /// Holds the only proxy behind the multiple selection and save validation members.
    /// </summary>
    private readonly IContainersDialogProxy3 containersDialogProxy3;

    public ContainersDialogImpl3(IContainersDialogProxy containersDialogProxy,
        IContainersDialogProxy2 containersDialogProxy2,
        IContainersDialogProxy3 containersDialogProxy3) : base(containersDialogProxy, containersDialogProxy2)
    {
        this.containersDialogProxy3 = containersDialogProxy3;
    }

    /// <summary>
    /// Handlers are stored on the third proxy's event, so removal needs the same delegate instance
    /// that was added.
    /// </summary>
    public event MultipleSelectionDialogEventHandler MultipleSelectionDialogResultEvent
    {
        add => containersDialogProxy3.MultipleSelectionDialogResultEvent += value;
        remove => containersDialogProxy3.MultipleSelectionDialogResultEvent -= value;
    }

    /// <summary>
    /// Forwarded the same way as the selection event, but to a separate event on the same proxy.
    /// </summary>
    public event ValidateContainersForSavingEventHandler ValidateContainersForSavingResultEvent
    {
        add => containersDialogProxy3.ValidateContainersForSavingResultEvent += value;
        remove => containersDialogProxy3.ValidateContainersForSavingResultEvent -= value;
    }

    public override void SetAuthorizationContext(IAuthorizationContext context)
    {
        // ContainersDialogImpl2's override runs first and hands the context to the second proxy,
        // so the third proxy here receives it last.
        base.SetAuthorizationContext(context);
        containersDialogProxy3.SetAuthorizationContext(context);
    }

    /// <summary>
    /// When the caller omits them, the title is "Select locations" and the button caption is "Ok".
    /// Both collections are passed on as given, with no null or empty check here.
    /// </summary>
    public void ShowMultipleSelectionDialog(string cabinetToNavigateId, IIntegerCollection notSelectableContainers,
        IStringCollection filterByCabinets, bool getCabinetProfileAttributes = false,
        string title = "Select locations", string mainButtonCaption = "Ok",
        object? parentWindowHandle = null, bool raiseEvent = true)
    {
        // Converts the object handle to the nullable native integer the proxy expects.
        nint? parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
        containersDialogProxy3.ShowMultipleSelectionDialog(cabinetToNavigateId, notSelectableContainers,
            filterByCabinets, getCabinetProfileAttributes, title, mainButtonCaption, parentHandle, raiseEvent);
    }

    /// <summary>
    /// Reads the selection outcome from the same proxy that ShowMultipleSelectionDialog uses.
    /// </summary>
    public IMultipleSelectionDialogResult CheckMultipleSelectionDialogResult()
    {
        return containersDialogProxy3.CheckMultipleSelectionDialogResult();
    }

    /// <summary>
    /// The locations collection and useCabinetProfile pass through unchanged. The title defaults to
    /// "Save" and the button caption to "Ok".
    /// </summary>
    public void ValidateContainersForSaving(ILocationInfoCollection locations, bool useCabinetProfile,
        string dialogTitle = "Save", string mainButtonCaption = "Ok",
        object? parentWindowHandle = null, bool raiseEvent = true)
    {
        nint? parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
        containersDialogProxy3.ValidateContainersForSaving(locations, useCabinetProfile, dialogTitle,
            mainButtonCaption, parentHandle, raiseEvent);
    }

    /// <summary>
    /// Reads the validation outcome from the proxy used by ValidateContainersForSaving, with
    /// nothing stored in this class.
    /// </summary>
    public IValidateContainersForSavingResult CheckValidateContainersForSavingResult()
    {
        return containersDialogProxy3.CheckValidateContainersForSavingResult();
    }
}
