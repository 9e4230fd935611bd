using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Represents the method that will handle the add favorite workspace result event.
/// </summary>
[ComVisible(false)]
public delegate void AddFavoriteWorkspaceResultEventHandler(object sender, IAddFavoriteWorkspaceResultEventArg arg);

/// <summary>
/// Represents the method that will handle the check-in result event.
/// </summary>
[ComVisible(false)]
public delegate void CheckInResultEventHandler(object sender, ICheckInEventArg arg);

/// <summary>
/// Represents the method that will handle the close document attachment result event.
/// </summary>
[ComVisible(false)]
public delegate void CloseDocumentAttachmentResultEventHandler(object sender, ICloseDocumentAttachmentResultEventArg arg);

/// <summary>
/// Represents the method that will handle the connection mode changed event.
/// </summary>
[ComVisible(false)]
public delegate void ConnectionModeChangedEventHandler(object sender, IConnectionModeChangedEventArg arg);

/// <summary>
/// Represents the method that will handle the container selection result event.
/// </summary>
[ComVisible(false)]
public delegate void ContainerSelectionResultEventHandler(object sender, IContainerSelectionResultEventArg arg);

/// <summary>
/// Represents the method that will handle the document deleted shell event.
/// </summary>
[ComVisible(false)]
public delegate void DocumentDeletedShellEventHandler(object sender, IDocumentDeletedShellEventArg arg);

/// <summary>
/// Represents the method that will handle the document imported event.
/// </summary>
[ComVisible(false)]
public delegate void DocumentImportedEvent3Handler(object sender, IDocumentImportedEventArg3 arg);

/// <summary>
/// Represents the method that will handle the document imported event.
/// </summary>
[ComVisible(false)]
public delegate void DocumentImportedEventHandler(object sender, IDocumentImportedEventArg arg);

/// <summary>
/// Represents the method that will handle the document new version upload finished event.
/// </summary>
[ComVisible(false)]
public delegate void DocumentNewVersionUploadFinishedHandler(object sender, IDocumentNewVersionUploadFinishedEventArg arg);

/// <summary>
/// Represents the method that will handle the documents import finished event.
/// </summary>
[ComVisible(false)]
public delegate void DocumentsImportFinishedEvent3Handler(object sender, IDocumentsImportFinishedEventArg3 arg);

/// <summary>
/// Represents the method that will handle the documents import finished event.
/// </summary>
[ComVisible(false)]
public delegate void DocumentsImportFinishedEventHandler(object sender, IDocumentsImportFinishedEventArg arg);

/// <summary>
/// Represents the method that will handle the documents import session initialization result event.
/// </summary>
[ComVisible(false)]
public delegate void DocumentsImportSessionInitializationResultEventHandler(object sender, IDocumentsImportSessionInitializationResultEventArg arg);

/// <summary>
/// Represents the method that will handle the documents new version upload finished event.
/// </summary>
[ComVisible(false)]
public delegate void DocumentsNewVersionUploadFinishedHandler(object sender, IDocumentsNewVersionUploadFinishedEventArg arg);

/// <summary>
/// Represents the method that will handle the download result event.
/// </summary>
[ComVisible(false)]
public delegate void DownloadResultEventHandler(object sender, IDownloadEventArg arg);

/// <summary>
/// Represents the method that will handle the edit profile event.
/// </summary>
[ComVisible(false)]
public delegate void EditProfileEventHandler(object sender, IEditProfileEventArg arg);

/// <summary>
/// Represents the method that will handle the edit profile event.
/// </summary>
[ComVisible(false)]
public delegate void EditProfileEventHandler2(object sender, IEditProfileEventArg2 arg);

/// <summary>
/// Represents the method that will handle the extended container selection result event.
/// </summary>
[ComVisible(false)]
public delegate void ExtendedContainerSelectionResultEventHandler(object sender, IExtendedContainerSelectionResultEventArg arg);
