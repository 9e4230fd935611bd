/*
 * Wraps an import result as a COM event payload. The wrapped object is hidden from COM, the three
 * properties read through to it, and ToString returns its text.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("3BF84355-9644-49DC-B110-A93925E46365")]
    [ComDefaultInterface(typeof(IDocumentImportedEventArg))]
    [ProgId("ZentaNor.DocumentImportedEventArg")]
    public class DocumentImportedEventArg : IDocumentImportedEventArg
    {
        [ComVisible(false)]
        public readonly IImportDocumentResult ImportResult;

        public DocumentImportedEventArg(IImportDocumentResult result)
        {
            ImportResult = result;
        }

        #region Implementation of IDocumentImportedEventArg

        public int Result => ImportResult.Result;
        public string LocalFileName => ImportResult.LocalFileName;
        public IImportDocumentRequest ImportRequest => ImportResult.ImportRequest;

        #endregion

        public override string ToString()
        {
            // With a null result this returns null, while Result, LocalFileName and ImportRequest
            // would throw on access.
            return ImportResult?.ToString();
        }
    }
}
