using ZentaNor.Client.COM.Helpers;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// First dispatch version. IDocumentOperations2 repeats DispIds 1 to 3 with the same
    /// signatures, so those ids must mean the same in both.
    /// </summary>
    [ComVisible(true)]
    [Guid("C2190082-05B5-48E5-A725-0E4A8A67EC2E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentOperations
    {
        [DispId(1)]
        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// Sets the local document state
        /// </summary>
        /// <param name="localPath">Downloaded document path</param>
        /// <param name="state">Zero is InProgress, One is LockFailed</param>
        [DispId(2)]
        [Obsolete]        void SetAttachmentState(string localPath, int state);
        /// <summary>
        /// localPath is the downloaded document path. state uses the codes documented on
        /// SetAttachmentState: zero is InProgress, one is LockFailed.
        /// </summary>
        [DispId(3)]
        void SetDocumentState(string localPath, int state);        
    }

    [ComVisible(true)]
    [Guid("2B523FAA-B231-4148-9D85-16361622E6D0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentOperations2
    {
        [DispId(1)]
        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// Sets the local document state
        /// </summary>
        /// <param name="localPath">Downloaded document path</param>
        /// <param name="state">Zero is InProgress, One is LockFailed</param>
        [DispId(2)]
        [Obsolete]        void SetAttachmentState(string localPath, int state);
        [DispId(3)]
        void SetDocumentState(string localPath, int state);
        /// <summary>
        /// Takes the downloaded local path, the same key used by SetDocumentState.
        /// </summary>
        [DispId(4)]
        void LockDocument(string localPath);
        [DispId(5)]
        void UnlockDocument(string localPath);
    }
}
