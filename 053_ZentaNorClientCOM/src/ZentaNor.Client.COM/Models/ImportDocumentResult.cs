/*
 * Immutable per-document import outcome that pairs a result code and a local file name with an
 * import request, all fixed by the constructor and read by COM clients through
 * IImportDocumentResult.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IImportDocumentResult))]
    [Guid("10D009B5-E867-4039-B0A6-76708925C8DC")]
    [ComVisible(true)]
    [ProgId("ZentaNor.ImportDocumentResult")]
    public class ImportDocumentResult : IImportDocumentResult
    {
        public ImportDocumentResult(ExtensibilityResult result, string localFileName, IImportDocumentRequest importRequest)
        {
            // The result is stored as an int for COM, and ToString turns it back into the enum
            // name, followed by the request's own summary.
            Result = (int)result;
            LocalFileName = localFileName;
            ImportRequest = importRequest;
        }

        public int Result { get; private set; }
        public string LocalFileName { get; private set; }
        public IImportDocumentRequest ImportRequest { get; private set; }

        public override string ToString()
        {
            return $"Result: {(ExtensibilityResult)Result}, LocalFileName: {LocalFileName}, ImportRequest: {ImportRequest}";
        }
    }
}
