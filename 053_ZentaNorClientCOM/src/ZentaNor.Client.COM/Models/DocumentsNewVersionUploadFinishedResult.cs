/*
 * Result object for a new-version upload. InitializeResult stores the outcome code and the
 * per-document result collection, then switches on the ready state inherited from
 * BaseOperationResult.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("D41E55ED-3B8A-42BF-AD69-1564B62F9544")]
    [ProgId("ZentaNor.DocumentsNewVersionUploadFinishedResult")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentsNewVersionUploadFinishedResult))]
    [ComVisible(true)]
    [Serializable]
    public class DocumentsNewVersionUploadFinishedResult : BaseOperationResult, IDocumentsNewVersionUploadFinishedResult
    {
        public IDocumentsNewVersionUploadResultCollection DocumentNewVersionUploadResult
        {
            get;
            private set;
        }

        public void InitializeResult(
            ExtensibilityResult result,
            IDocumentsNewVersionUploadResultCollection documentNewVersionUploadResult)
        {
            Result = (int)result;
            DocumentNewVersionUploadResult = documentNewVersionUploadResult;
            // The ready state is set only after both Result and the collection are in place.
            SetResultReadyState();
        }
        
        public override string ToString()
        {
            // Here Result prints as its raw int value, not the enum name.
            return $"Result: {Result}, " +
                $"IDocumentsNewVersionUploadResultCollection: {DocumentNewVersionUploadResult}, " +
                $"ResultReady: {ResultReady}";
        }
    }
}
