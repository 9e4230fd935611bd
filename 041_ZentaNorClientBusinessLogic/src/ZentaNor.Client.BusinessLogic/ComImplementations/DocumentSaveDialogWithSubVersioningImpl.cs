/*
 * Drives a save dialog that supports sub-versions by forwarding every call to one proxy. There are
 * two save paths. SaveAs sits beside CheckResult and SaveAsResultEvent, and ShowSaveDialog sits
 * beside CheckShowSaveDialogResult and ShowSaveDialogResultEvent. Both take a raiseEvent flag.
 * ShowSaveDialogSynchronously returns its result directly instead. All three events are proxy
 * events, so handlers are stored on the proxy, and SetAuthorizationContext is virtual and touches
 * only this proxy.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations;

public class DocumentSaveDialogWithSubVersioningImpl : IDocumentSaveDialogWithSubVersioningImpl
{
    /// <summary>
    /// The single dependency, shared by every event, call and result check in the class.
    /// </summary>
    private readonly IDocumentSaveDialogWithSubVersioningProxy documentSaveDialogWithSubVersioningProxy;

    public DocumentSaveDialogWithSubVersioningImpl(
        IDocumentSaveDialogWithSubVersioningProxy documentSaveDialogWithSubVersioningProxy)
    {
        this.documentSaveDialogWithSubVersioningProxy = documentSaveDialogWithSubVersioningProxy;
    }

    /// <summary>
    /// Uses the same handler type as ShowSaveDialogResultEvent but is a separate event on the
    /// proxy, so a handler added here does not receive that event's raises.
    /// </summary>
    public event SaveWithSubVersioningResultEventHandler SaveAsResultEvent
    {
        add => documentSaveDialogWithSubVersioningProxy.SaveAsResultEvent += value;
        remove => documentSaveDialogWithSubVersioningProxy.SaveAsResultEvent -= value;
    }

    /// <summary>
    /// Has its own handler type. It is forwarded like the other two, so its handlers also live on
    /// the proxy.
    /// </summary>
    public event SaveTargetSelectedEventHandler SaveTargetSelectedEvent
    {
        add => documentSaveDialogWithSubVersioningProxy.SaveTargetSelectedEvent += value;
        remove => documentSaveDialogWithSubVersioningProxy.SaveTargetSelectedEvent -= value;
    }

    /// <summary>
    /// Handlers are added to the proxy's ShowSaveDialogResultEvent. Removing one needs the same
    /// delegate instance.
    /// </summary>
    public event SaveWithSubVersioningResultEventHandler ShowSaveDialogResultEvent
    {
        add => documentSaveDialogWithSubVersioningProxy.ShowSaveDialogResultEvent += value;
        remove => documentSaveDialogWithSubVersioningProxy.ShowSaveDialogResultEvent -= value;
    }

    /// <summary>
    /// Virtual, so a derived class can extend it. As written, it passes the context only to this
    /// one proxy.
    /// </summary>
    public virtual void SetAuthorizationContext(IAuthorizationContext context)
    {
        documentSaveDialogWithSubVersioningProxy.SetAuthorizationContext(context);
    }

    /// <summary>
    /// Only this method has checkin and useCustomSaveTargetSelectedLogic, and both pass to the
    /// proxy as given. Its description parameter is named descr and defaults to empty. Of the
    /// flags, makeOfficial and raiseEvent default to true and the rest to false.
    /// </summary>
    public void SaveAs(string fullFilePath, string supportedExtensions, string selectedExtension,
        string? initialNavigationPath = null,
        string? cabinetId = null,
        IProfileAttributesCollection? attributes = null,
        string? documentName = null,
        bool checkin = false,
        bool makeOfficial = true,
        bool isSubVersion = false,
        string descr = "",
        object? parentWindowHandle = null,
        bool useCustomSaveTargetSelectedLogic = false,
        bool showBrowseLocal = false,
        bool raiseEvent = true)
    {
        // Converts the object handle to the nullable native integer the proxy expects.
        nint? parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
        // Passes fifteen arguments in declared order, with the converted handle where
        // parentWindowHandle stood.
        documentSaveDialogWithSubVersioningProxy.SaveAs(
            fullFilePath,
            supportedExtensions,
            selectedExtension,
            initialNavigationPath,
            cabinetId,
            attributes,
            documentName,
            checkin,
            makeOfficial,
            isSubVersion,
            descr,
            parentHandle,
            useCustomSaveTargetSelectedLogic,
            showBrowseLocal,
            raiseEvent);
    }

    /// <summary>
    /// Reads from the same proxy that SaveAs drives and returns the same result type as the other
    /// two result paths.
    /// </summary>
    public ISaveWithSubVersioningResult CheckResult()
    {
        return documentSaveDialogWithSubVersioningProxy.CheckResult();
    }

    /// <summary>
    /// Has the same parameters as ShowSaveDialogSynchronously plus raiseEvent. It returns nothing,
    /// and CheckShowSaveDialogResult reads from the same proxy.
    /// </summary>
    public void ShowSaveDialog(string fullFilePath, string supportedExtensions, string selectedExtension,
        string? initialNavigationPath = null,
        string? cabinetId = null,
        IProfileAttributesCollection? attributes = null,
        string? documentName = null,
        bool makeOfficial = true,
        bool isSubVersion = false,
        string versionDescription = "",
        bool showAllFiles = false,
        object? parentWindowHandle = null,
        bool showBrowseLocal = false,
        bool raiseEvent = true)
    {
        // Converts the handle the same way as in SaveAs.
        nint? parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
        // Passes fourteen arguments in declared order, with parentHandle in twelfth place.
        documentSaveDialogWithSubVersioningProxy.ShowSaveDialog(
            fullFilePath,
            supportedExtensions,
            selectedExtension,
            initialNavigationPath,
            cabinetId,
            attributes,
            documentName,
            makeOfficial,
            isSubVersion,
            versionDescription,
            showAllFiles,
            parentHandle,
            showBrowseLocal,
            raiseEvent);
    }

    /// <summary>
    /// Returns the ISaveWithSubVersioningResult held by the proxy. This class stores nothing.
    /// </summary>
    public ISaveWithSubVersioningResult CheckShowSaveDialogResult()
    {
        return documentSaveDialogWithSubVersioningProxy.CheckShowSaveDialogResult();
    }

    /// <summary>
    /// Returns the result directly and has no raiseEvent flag. The other parameters and their
    /// defaults match ShowSaveDialog.
    /// </summary>
    public ISaveWithSubVersioningResult ShowSaveDialogSynchronously(string fullFilePath,
        string supportedExtensions,
        string selectedExtension, string? initialNavigationPath = null, string? cabinetId = null,
        IProfileAttributesCollection? attributes = null, string? documentName = null, bool makeOfficial = true,
        bool isSubVersion = false, string versionDescription = "", bool showAllFiles = false,
        object? parentWindowHandle = null,
        bool showBrowseLocal = false)
    {
        // Converts the handle before the blocking call.
        nint? parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
        return documentSaveDialogWithSubVersioningProxy.ShowSaveDialogSynchronously(
            fullFilePath, supportedExtensions, selectedExtension, initialNavigationPath, cabinetId,
            attributes, documentName, makeOfficial, isSubVersion, versionDescription, showAllFiles, parentHandle,
            showBrowseLocal);
    }
}
