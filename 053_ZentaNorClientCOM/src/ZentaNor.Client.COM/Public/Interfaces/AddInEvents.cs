using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Models;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Deprecated since version 5.4.0 of the application. 
/// Defines the AddIn events that have to be implemented in case that the add-in has to support <see cref="SaveDialogResultEventArgs"/>.
/// </summary>
[ComVisible(true)]
[Guid("1F8370DC-46B2-4F27-BA8E-7603CC66F5D1")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IAddInEvents
{
    /// <summary>
    /// Defines the Save As event that will happen before the document is saved.
    /// </summary>
    [DispId(2)]
    void NdBeforeSaveEvent(object sender, NdDocumentInfo documentInfo);

    /// <summary>
    /// Defines the Save As event that will happen after the document is saved.
    /// </summary>
    [DispId(1)]
    void NdAfterSaveEvent(object sender, NdDocumentInfo documentInfo);

    /// <summary>
    /// Defines the Save As event that will happen when user clicks ZentaNor Save As from the MS Office window.
    /// </summary>
    [DispId(3)]
    void NdSaveDialogResultEvent(object sender, SaveDialogResultEventArgs saveDialogResult);
}
