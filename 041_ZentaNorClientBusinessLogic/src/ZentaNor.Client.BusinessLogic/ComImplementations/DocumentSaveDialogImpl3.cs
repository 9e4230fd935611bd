/*
 * Adds a synchronous save dialog to the DocumentSaveDialogImpl2 chain by forwarding it to a third
 * save dialog proxy. The first two proxies go to the base constructor. Authorization is applied
 * through the base class before the third proxy gets it.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations;

public class DocumentSaveDialogImpl3 : DocumentSaveDialogImpl2, IDocumentSaveDialogImpl3
{
    /// <summary>
    /// Used only by ShowSaveDialogSynchronously and by SetAuthorizationContext.
    /// </summary>
    private readonly IDocumentSaveDialogProxy3 documentSaveDialogProxy3;

    public DocumentSaveDialogImpl3(IDocumentSaveDialogProxy documentSaveDialogProxy,
        IDocumentSaveDialogProxy2 documentSaveDialogProxy2,
        IDocumentSaveDialogProxy3 documentSaveDialogProxy3) :
        base(documentSaveDialogProxy, documentSaveDialogProxy2)
    {
        this.documentSaveDialogProxy3 = documentSaveDialogProxy3;
    }

    public override void SetAuthorizationContext(IAuthorizationContext context)
    {
        // The base override runs first, so the inherited proxies are handled before this one.
        base.SetAuthorizationContext(context);
        documentSaveDialogProxy3.SetAuthorizationContext(context);
    }

    /// <summary>
    /// Returns the ISaveResult directly and takes no raiseEvent flag. By default makeOfficial is
    /// true, versionDescription is empty and showAllFiles and showBrowseLocal are false.
    /// </summary>
    public ISaveResult ShowSaveDialogSynchronously(string fullFilePath, string supportedExtensions,
        string selectedExtension,
        string? initialNavigationPath = null,
        string? cabinetId = null,
        IProfileAttributesCollection? attributes = null,
        string? documentName = null,
        bool makeOfficial = true,
        string versionDescription = "",
        bool showAllFiles = false,
        object? parentWindowHandle = null,
        bool showBrowseLocal = false)
    {
        // Converts the object handle to the nullable native integer the proxy signature takes.
        nint? parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
        // The arguments keep the declared order, with the converted handle in place of
        // parentWindowHandle.
        return documentSaveDialogProxy3.ShowSaveDialogSynchronously(
            fullFilePath,
            supportedExtensions,
            selectedExtension,
            initialNavigationPath,
            cabinetId,
            attributes,
            documentName,
            makeOfficial,
            versionDescription,
            showAllFiles,
            parentHandle,
            showBrowseLocal);
    }
}
