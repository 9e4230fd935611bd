/*
 * Immutable outcome of a new-version upload. The constructor stores the result and the failure
 * reason as ints for COM, together with the local file path and the request that started the
 * upload. DocumentNewVersionUploadFinishedEventArg reads it through
 * IDocumentNewVersionUploadResult.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("731B5DCC-0BA9-4519-BD79-80E4CFAF664F")]
    [ProgId("ZentaNor.DocumentNewVersionUploadResult")]
    [ComDefaultInterface(typeof(IDocumentNewVersionUploadResult))]
    public class DocumentNewVersionUploadResult : IDocumentNewVersionUploadResult
    {
        public DocumentNewVersionUploadResult(ExtensibilityResult result,
            Enums.SaveFailureReason failureReason, 
            string localFileName, 
            IDocumentNewVersionUploadDto documentNewVersionUploadDto)
        {
            Result = (int)result;
            // Both enums become ints because the COM interface exposes them as numbers; ToString
            // casts them back.
            FailureReason = (int)failureReason;
            LocalFilePath = localFileName;
            DocumentNewVersionUploadRequest = documentNewVersionUploadDto;
        }

        public int Result { get; private set; }
        public int FailureReason { get; private set; }
        public string LocalFilePath { get; private set; }
        public IDocumentNewVersionUploadDto DocumentNewVersionUploadRequest { get; private set; }

        public override string ToString()
        {
            // Both ints are cast back to their enums, so the text shows member names, or the
            // number when a value matches no member. The request prints through its own ToString.
            return $"Result: {(ExtensibilityResult)Result}, FailureReason: {(Enums.SaveFailureReason)FailureReason} LocalFilePath: {LocalFilePath}, DocumentNewVersionUploadRequest: {DocumentNewVersionUploadRequest}";
        }
    }
}
