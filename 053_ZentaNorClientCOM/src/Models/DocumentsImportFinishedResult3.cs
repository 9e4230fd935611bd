/*
 * Reports the end of a document import to COM callers. InitializeResult stores the overall result
 * code and the import result collection, and then sets ResultReady.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("1A41FAB0-54E7-4883-92C3-8B495F402AAC")]
    [ProgId("ZentaNor.DocumentsImportFinishedResult3")]
    [ComDefaultInterface(typeof(Interfaces.IDocumentsImportFinishedResult3))]
    public class DocumentsImportFinishedResult3
        : BaseOperationResult, Interfaces.IDocumentsImportFinishedResult3
    {
        public Interfaces.IImportDocumentsResultCollection2 ImportResult { get; private set; }

        public void InitializeResult(ExtensibilityResult result, Interfaces.IImportDocumentsResultCollection2 importResult)
        {
            Result = (int) result;
            // The collection is stored as given and may be null; ToString then prints it as empty
            // text.
            ImportResult = importResult;
            SetResultReadyState();
        }

        public override string ToString()
        {
            // Result prints as a raw integer, and ResultReady is placed last here instead of
            // first.
            return $"Result: {Result}, IImportDocumentsResultCollection: {ImportResult}, ResultReady: {ResultReady}";
        }
    }
}
