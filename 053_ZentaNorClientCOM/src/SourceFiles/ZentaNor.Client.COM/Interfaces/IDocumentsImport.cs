using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Starts an import session. The outcome arrives through
    /// DocumentsImportSessionInitializationResultEvent or through CheckResult.
    /// </summary>
    [ComVisible(true)]
    [Guid("C78E544D-537D-4844-8957-E87968DF3246")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentsImport
    {
        [DispId(1)]
        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// Polling result for InitializeImportSession called with raiseEvent false.
        /// </summary>
        [DispId(2)]
        IDocumentsImportSessionInitializationResult CheckResult();

        /// <param name="documents">An ICOM string collection of files to import seperated by "|".</param>
        /// <param name="raiseEvent">Determines whether the DocumentsImportSessionInitializationResultEvent will be fired as a result of this call.</param>
        [DispId(3)]
        void InitializeImportSession(IStringCollection documents, bool raiseEvent = true);
    }

    /// <summary>
    /// Sink for the session initialization result.
    /// </summary>
    [ComVisible(true)]
    [Guid("53E8947C-7A15-47B5-848B-E6FBD2D5DE29")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentsImportEvents
    {
        [DispId(1)]
        void DocumentsImportSessionInitializationResultEvent(object sender, IDocumentsImportSessionInitializationResultEventArg arg);
    }
}
