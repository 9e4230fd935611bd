using ZentaNor.Client.COM.Helpers;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Polled import outcome. Check ResultReady before reading Result or ImportResult, and read
    /// ImportResult according to the Result code.
    /// </summary>
    [ComVisible(true)]
    [Guid("A7EAD5CA-6C8E-4B71-ADA2-CEB76396FC80")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentsImportFinishedResult
    {
        /// <summary>
        /// Use IDocumentsImportStatus.ResultReady for a more legible semantics.
        /// </summary>
        [DispId(1)]
        bool ResultReady { get; }

        /// <summary>
        /// Use IDocumentsImportStatus.Result for a more legible semantics.
        /// 0 - success
        /// 1 - user cancelled
        /// 2 - armed with ImportResult 
        /// 3 - failure (unrecognized ImportResult)
        /// </summary>
        [DispId(2)]
        int Result { get; }

        /// <summary>
        /// If set (check the Result property), it can be used by the COM caller to figure out individual outcome from all the dms.ImportDocuments_Async calls.
        /// </summary>
        [DispId(3)]
        IImportDocumentsResultCollection ImportResult { get; }

        /// <summary>
        /// Hidden from COM, so only managed code can set the outcome. COM callers only read it
        /// through ResultReady, Result and ImportResult.
        /// </summary>
        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, IImportDocumentsResultCollection importResult);
    }

    /// <summary>
    /// Same DispIds as IDocumentsImportFinishedResult, but it uses the second collection type,
    /// whose success result may still contain failures.
    /// </summary>
    [ComVisible(true)]
    [Guid("4645D156-4A4D-4112-8460-E64DA3CF3EF3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentsImportFinishedResult3
    {
        /// <summary>
        /// Use IDocumentsImportStatus.ResultReady for a more legible semantics.
        /// </summary>
        [DispId(1)]
        bool ResultReady { get; }

        /// <summary>
        /// Use IDocumentsImportStatus.Result for a more legible semantics.
        /// 0 - success (ImportResult2 may have failures in it though)
        /// 1 - user cancelled
        /// 2 - armed with ImportResult 
        /// 3 - failure (unrecognized ImportResult)
        /// </summary>
        [DispId(2)]
        int Result { get; }

        /// <summary>
        /// If set (check the Result property), it can be used by the COM caller to figure out individual outcome from all the dms.ImportDocuments_Async calls.
        /// </summary>
        [DispId(3)]
        IImportDocumentsResultCollection2 ImportResult { get; }

        /// <summary>
        /// Hidden from COM. Managed code sets the outcome here with the second collection type.
        /// </summary>
        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, IImportDocumentsResultCollection2 importResult);
    }
}
