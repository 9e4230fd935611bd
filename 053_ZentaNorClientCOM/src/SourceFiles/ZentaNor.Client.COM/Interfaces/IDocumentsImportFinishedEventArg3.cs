using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("1A93F219-6DC3-4FE4-812D-D70AAC25F09F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentsImportFinishedEventArg3
    {        
        /// <summary>
        /// Use IDocumentsImportStatus.Result for a more legible semantics.
        /// 0 - success (ImportResult2 may have failures in it though)
        /// 1 - user cancelled
        /// 2 - armed with ImportResult 
        /// 3 - failure (unrecognized ImportResult)
        /// </summary>
        [DispId(1)]
        int Result { get; }

        /// <summary>
        /// Uses the second collection type. Per the Result docs, a Result of 0 can still come with
        /// failures in this collection.
        /// </summary>
        [DispId(2)]
        IImportDocumentsResultCollection2 ImportResult { get; }
    }
}
