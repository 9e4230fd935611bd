using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("74D80E3F-22FB-49AF-9FB4-77706BA73FE4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentsImportFinishedEventArg
    {
        /// <summary>
        /// Use IDocumentsImportStatus.Result for a more legible semantics.
        /// 0 - success
        /// 1 - user cancelled
        /// 2 - armed with ImportResult 
        /// 3 - failure (unrecognized ImportResult)
        /// </summary>
        [DispId(1)]
        int Result { get; }

        /// <summary>
        /// Per the Result codes, this is populated when Result is 2.
        /// </summary>
        [DispId(2)]
        IImportDocumentsResultCollection ImportResult { get; }
    }
}
