/*
 * Result of the deleted-shell dialog, carrying only the inherited result code. InitializeResult is
 * hidden from COM, stores the code and then sets ResultReady.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("FE1E86FE-4D4E-4DEF-807D-74514CB5BBF9")]
    [ProgId("ZentaNor.DocumentDeletedShellDialogResult")]
    [ComDefaultInterface(typeof(Interfaces.IDocumentDeletedShellDialogResult))]
    public class DocumentDeletedShellDialogResult : BaseOperationResult, Interfaces.IDocumentDeletedShellDialogResult
    {
        [ComVisible(false)]
        public void InitializeResult(ExtensibilityResult result)
        {
            Result = (int) result;
            SetResultReadyState();
        }

        public override string ToString()
        {
            // Prints the enum member name; ResultReady is omitted.
            return $"Result: {(ExtensibilityResult) Result}";
        }
    }
}
