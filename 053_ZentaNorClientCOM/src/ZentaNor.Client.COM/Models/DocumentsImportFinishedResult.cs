/*
 * Result object for a finished document import built on BaseOperationResult. InitializeResult
 * fills it once with the outcome and the per-document result collection, and after that callers
 * can only read it.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentsImportFinishedResult))]
    [Guid("4E4504AC-576C-4127-B191-DA84DFB8A9C9")]
    [ComVisible(true)]
    [ProgId("ZentaNor.DocumentsImportFinishedResult")]
    public class DocumentsImportFinishedResult : BaseOperationResult, IDocumentsImportFinishedResult
    {
        public IImportDocumentsResultCollection ImportResult { get; private set; }

        public void InitializeResult(ExtensibilityResult result, IImportDocumentsResultCollection importResult)
        {
            Result = (int)result;
            ImportResult = importResult;
            // The ready state is set only after both values are stored, and ToString prints that
            // flag together with Result as a raw number.
            SetResultReadyState();
        }

        public override string ToString()
        {
            return $"Result: {Result}, IImportDocumentsResultCollection: {ImportResult}, ResultReady: {ResultReady}";
        }

    }
}
