using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Models;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Deprecated since version 5.4.0 of the application. 
/// Defines the AddIn events that have to be implemented in case that the add-in wants to support pre-pop a document when Edit Profile attributes ZentaNor integration is used.
/// </summary>
[ComVisible(true)]
[Guid("11712B82-9D17-4BAA-82F2-CC95C5054E43")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IAddInEvents3
{
    /// <summary>
    /// Defines the Save As event that will happen after the document is saved.
    /// </summary>
    [DispId(1)]
    void NdAfterSaveEvent(object sender, NdDocumentInfo documentInfo);

    /// <summary>
    /// Defines the Save As event that will happen before the document is saved.
    /// </summary>
    [DispId(2)]
    void NdBeforeSaveEvent(object sender, NdDocumentInfo documentInfo);

    /// <summary>
    /// Defines the Save As event that will happen when user clicks ZentaNor Save As from the MS Office window.
    /// </summary>
    [DispId(3)]
    void NdSaveDialogResultEvent(object sender, SaveDialogResultEventArgs saveDialogResult);

    /// <summary>
    /// Defines the DocumentReady event that will happen when a document is opened from ZentaNor by using the Extensibility.
    /// </summary>
    [DispId(4)]
    void NdDocumentReadyEvent(object sender, DocumentReadyEventArg documentReadyEventArg);

    /// <summary>
    /// Defines the Edit Profile attributes event that will happen when user clicks ZentaNor Edit Profile Attributes from the MS Office window.
    /// </summary>
    [DispId(5)]
    void NdEditProfileResultEvent(object sender, SaveDialogResultEventArgs saveDialogResult);

    /// <summary>
    /// Defines the Edit Profile attributes event that will happen before the document is opened in order to give a chance to the Add-In to pre-pop the document.
    /// </summary>
    [DispId(6)]
    void NdEditProfileEvent(object sender, ref NdDocumentInfo documentInfo);
}
