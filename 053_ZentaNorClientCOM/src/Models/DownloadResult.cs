/*
 * Result object for a download operation built on BaseOperationResult: code fills it once through
 * InitializeResult, and after that the file path and document information can only be read.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDownloadResult))]
    [Guid("63626622-BB18-4BDF-B6DB-74F2ECD2EE4D")]
    [ComVisible(true)]
    [ProgId("ZentaNor.DownloadResult")]
    public class DownloadResult : BaseOperationResult, IDownloadResult
    {
        public string FilePath { get; private set; }
        public IDocumentInfo DocumentInfo { get; private set; }
        public void InitializeResult(ExtensibilityResult result, string filePath, IDocumentInfo documentInfo)
        {
            Result = (int)result;
            FilePath = filePath;
            DocumentInfo = documentInfo;
            // Readiness is signalled as the last step, after every value is stored, so any new
            // field assignment belongs above this call.
            SetResultReadyState();
        }

        public override string ToString()
        {
            // Result is printed as its raw number here, not as an enum name.
            return $"Result: {Result}, " +
                   $"FilePath: {FilePath}, " +
                   $"DocumentInfo : {DocumentInfo}";
        }
    }
}
