/*
 * Extends the base containers dialog with an extended container selection dialog. Every new member
 * forwards to a second proxy, which is held alongside the proxy passed to the base class.
 * Subscriptions, the result check and the dialog request all go to that same proxy. The
 * authorization context is applied through the base class first and then to the second proxy.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations;

public class ContainersDialogImpl2 : ContainersDialogImpl, IContainersDialogImpl2
{
    /// <summary>
    /// Holds the proxy for the extended calls. The event, the result check and the show method all
    /// use it, so they share whatever state it keeps.
    /// </summary>
    private readonly IContainersDialogProxy2 containersDialogProxy2;

    public ContainersDialogImpl2(IContainersDialogProxy containersDialogProxy,
        IContainersDialogProxy2 containersDialogProxy2) : base(containersDialogProxy)
    {
        this.containersDialogProxy2 = containersDialogProxy2;
    }

    /// <summary>
    /// Handlers are added to and removed from the proxy's event directly, so this class keeps no
    /// handler list. Removing a handler needs the same delegate instance that was added.
    /// </summary>
    public event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelectionResultEvent
    {
        add => containersDialogProxy2.ExtendedContainerSelectionResultEvent += value;
        remove => containersDialogProxy2.ExtendedContainerSelectionResultEvent -= value;
    }

    public override void SetAuthorizationContext(IAuthorizationContext context)
    {
        // The inherited override runs first, so the base class's own handling finishes before the
        // second proxy gets the context.
        base.SetAuthorizationContext(context);
        this.containersDialogProxy2.SetAuthorizationContext(context);
    }

    /// <summary>
    /// Reads the result from the same proxy that ShowExtendedContainerSelectionDialog drives.
    /// Nothing is cached here.
    /// </summary>
    public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult()
    {
        return containersDialogProxy2.CheckExtendedContainerSelectionDialogResult();
    }

    public void ShowExtendedContainerSelectionDialog(string dialogTitle,
        string selectButtonCaption,
        string? cabinetId = null,
        IProfileAttributesCollection? attributes = null,
        bool allowCabinetSelection = true,
        bool showFileNameEditor = false,
        string? initialFileName = null,
        string? initialNavigationPath = null,
        bool showProfileAttributes = true,
        object? parentWindowHandle = null,
        bool raiseEvent = true)
    {
        // The proxy takes a nullable native integer rather than an object, so the caller's handle
        // goes through the helper before it is passed on.
        nint? parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
        containersDialogProxy2.ShowExtendedContainerSelectionDialog(dialogTitle, selectButtonCaption, cabinetId,
            attributes, allowCabinetSelection, showFileNameEditor, initialFileName, initialNavigationPath,
            showProfileAttributes, parentHandle, raiseEvent);
    }
}
