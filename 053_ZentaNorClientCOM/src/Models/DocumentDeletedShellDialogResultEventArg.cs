/*
 * Immutable event payload that carries only the deleted-shell dialog's result code. The code is
 * stored as an int for COM and set once in the constructor, and the class has no ToString
 * override.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("BEDA65A3-88BF-496C-8B6A-091D6D44FDD4")]
    [ProgId("ZentaNor.DocumentDeletedShellDialogResultEventArg")]
    [ComDefaultInterface(typeof(Interfaces.IDocumentDeletedShellDialogResultEventArg))]
    public class DocumentDeletedShellDialogResultEventArg : Interfaces.IDocumentDeletedShellDialogResultEventArg
    {
        public DocumentDeletedShellDialogResultEventArg(ExtensibilityResult result)
        {
            Result = (int) result;
        }

        public int Result { get; private set; }
    }
}
