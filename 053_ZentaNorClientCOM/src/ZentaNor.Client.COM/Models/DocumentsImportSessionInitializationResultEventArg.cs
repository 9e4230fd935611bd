/*
 * Event argument carrying only the outcome of an import session initialization. The constructor
 * converts the ExtensibilityResult to its int value, and it is read-only afterwards.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("255A76FB-2FF9-4643-8C9B-8FFD005E0587")]
    [ProgId("ZentaNor.DocumentsImportSessionInitializationResultEventArg")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentsImportSessionInitializationResultEventArg))]
    [ComVisible(true)]
    [Serializable]
    public class DocumentsImportSessionInitializationResultEventArg :
        IDocumentsImportSessionInitializationResultEventArg
    {
        public DocumentsImportSessionInitializationResultEventArg(
            ExtensibilityResult result)
        {
            // Stored as an int so COM callers receive a plain integer; compare it against
            // ExtensibilityResult values cast to int.
            Result = (int)result;
        }

        public int Result
        {
            get; private set;
        }
    }
}
