/*
 * Event argument delivered when a batch document import finishes. It holds the overall
 * ExtensibilityResult as an int and the per-document result collection, and only the constructor
 * sets them.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("F2C5FC69-19D0-490C-B9FB-2A4F39DE482C")]
    [ProgId("ZentaNor.DocumentsImportFinishedEventArg3")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentsImportFinishedEventArg3))]
    [ComVisible(true)]
    [Serializable]
    public class DocumentsImportFinishedEventArg3 : IDocumentsImportFinishedEventArg3
    {
        public DocumentsImportFinishedEventArg3(
            ExtensibilityResult result,
            IImportDocumentsResultCollection2 importingResult)
        {
            Result = (int)result;
            ImportResult = importingResult;
        }

        public int Result
        {
            get; private set;
        }

        public IImportDocumentsResultCollection2 ImportResult
        {
            get; private set;
        }

        public override string ToString()
        {
            // Only the collection is printed, not the overall Result. The collection's own
            // ToString supplies the per-item Index/Info text.
            return $"ImportingResult: {ImportResult}";
        }
    }
}
