/*
 * Outcome of importing one document: the ExtensibilityResult as an int, the local file name
 * involved and the request it came from. The constructor sets all three once.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("6862974B-BC98-4F93-BBE7-2F1AE59A364A")]
    [ProgId("ZentaNor.ImportDocumentResult2")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IImportDocumentResult2))]
	[ComVisible(true)]
    [Serializable]
    public class ImportDocumentResult2 : IImportDocumentResult2
    {
        public ImportDocumentResult2(
            ExtensibilityResult result,
            string localFileName,
            IImportDocumentRequest2 importRequest)
        {
            Result = (int)result;
            LocalFileName = localFileName;
            // Keeps the request object itself, not a copy, so any later change made through that
            // request's public setters also shows up here.
            ImportRequest = importRequest;
        }

        public int Result
        {
            get; private set;
        }

        public string LocalFileName
        {
            get; private set;
        }

        public IImportDocumentRequest2 ImportRequest
        {
            get; private set;
        }

        public override string ToString()
        {
            return $"Result: {(ExtensibilityResult)Result}, " +
                $"LocalFileName: {LocalFileName}, " +
                $"ImportRequest: {ImportRequest}";
        }
    }
}
