/*
 * Outcome of a deleted-shell check. InitializeResult records the result code and whether a deleted
 * shell occurred, then sets ResultReady. It is hidden from COM, so only .NET code fills the
 * object.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("1B9B70EB-5C4B-47BE-8E48-05AF0A145E81")]
    [ProgId("ZentaNor.DeletedShellResult")]
    [ComDefaultInterface(typeof(Interfaces.IDeletedShellResult))]
    public class DeletedShellResult : BaseOperationResult, Interfaces.IDeletedShellResult
    {
        public bool IsDeletedShellOccured { get; private set; }

        [ComVisible(false)]
        public void InitializeResult(ExtensibilityResult result, bool isDeletedShellOccured)
        {
            Result = (int) result;
            IsDeletedShellOccured = isDeletedShellOccured;
            SetResultReadyState();
        }

        public override string ToString()
        {
            // ResultReady is left out and Result prints as a raw integer.
            return
                $"Result: {Result}, " +
                $"IsDeletedShellOccured: {IsDeletedShellOccured}";
        }
    }
}
