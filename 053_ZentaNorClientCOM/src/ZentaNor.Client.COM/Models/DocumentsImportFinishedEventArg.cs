/*
 * Event payload for a finished document import, carrying an overall result and an optional
 * collection of per-document import results.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentsImportFinishedEventArg))]
    [Guid("D232BC9C-038D-45F1-A08E-AE20496A92C7")]
    [ComVisible(true)]
    [ProgId("ZentaNor.DocumentsImportFinishedEventArg")]
    public class DocumentsImportFinishedEventArg : IDocumentsImportFinishedEventArg
    {
        /// <summary>
        /// When importingResult is omitted it defaults to null and leaves ImportResult null, so
        /// ToString prints nothing after its label; ToString never includes Result.
        /// </summary>
        public DocumentsImportFinishedEventArg(ExtensibilityResult result, ImportDocumentsResultCollection importingResult = null)
        {
            Result = (int)result;
            ImportResult = importingResult;
        }

        public int Result { get; private set; }
        public IImportDocumentsResultCollection ImportResult { get; private set; }

        public override string ToString()
        {
            return $"ImportingResult: {ImportResult}";
        }
    }
}
