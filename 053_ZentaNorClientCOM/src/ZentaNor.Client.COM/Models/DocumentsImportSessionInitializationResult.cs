/*
 * Result object for starting an import session. It takes its Result and ready state from
 * BaseOperationResult and is filled in by a call to InitializeResult.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("CFCDEE8E-EF74-440F-8828-52D684D15BE4")]
    [ProgId("ZentaNor.DocumentsImportSessionInitializationResult")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentsImportSessionInitializationResult))]
    [ComVisible(true)]
    [Serializable]
    public class DocumentsImportSessionInitializationResult : BaseOperationResult,
        IDocumentsImportSessionInitializationResult
    {
        public void InitializeResult(ExtensibilityResult result)
        {
            Result = (int)result;
            // The ready state is set last, once Result already holds the outcome.
            SetResultReadyState();
        }
    }
}
