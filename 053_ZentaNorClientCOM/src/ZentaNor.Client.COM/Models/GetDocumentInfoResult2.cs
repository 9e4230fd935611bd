/*
 * Result of a document-info lookup. InitializeResult stores the outcome code and the document
 * description together, and unlike the BaseOperationResult types this class keeps no ready flag.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("CC36169A-B71F-4988-A9BB-07C419C0B2D1")]
    [ProgId("ZentaNor.GetDocumentInfoResult2")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IGetDocumentInfoResult2))]
    [ComVisible(true)]
    [Serializable]
    public class GetDocumentInfoResult2 : IGetDocumentInfoResult2
    {
        public IDocumentInfo3 DocumentInfo { get; private set; }

        public int Result { get; private set; }

        public void InitializeResult(
            ExtensibilityResult result,
            IDocumentInfo3 documentInfo)
        {
            Result = (int)result;
            DocumentInfo = documentInfo;
        }

        public override string ToString()
        {
            // The null-conditional reads let ToString run before InitializeResult, or when no
            // document info was stored, printing empty text for the id and attributes.
            return $"GetDocumentInfoResult: {(ExtensibilityResult)Result}, " +
                $"DocumentId: {DocumentInfo?.Identifier}; " +
                $"ProfileAttributes: {DocumentInfo?.ProfileAttributes}";
        }
    }
}
