/*
 * Holds the outcome of a document-information lookup: a numeric result, extended document metadata
 * and a navigation path, all set together by InitializeResult. It does not derive from
 * BaseOperationResult and sets no ready state.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IGetDocumentInfoResult))]
    [Guid("687309E8-FF7F-4CFD-96C6-CDE70620DCD7")]
    [ComVisible(true)]
    [ProgId("ZentaNor.GetDocumentInfoResult")]
    public class GetDocumentInfoResult : IGetDocumentInfoResult
    {
        public IDocumentInfo2 DocumentInfo { get; private set; }
        public string NavigationPath { get; private set; }
        public int Result { get; private set; }

        public void InitializeResult(ExtensibilityResult result, IDocumentInfo2 documentInfo, string navigationPath)
        {
            Result = (int)result;
            DocumentInfo = documentInfo;
            NavigationPath = navigationPath;
        }

        public override string ToString()
        {
            // The null-conditional accesses let the summary print an empty identifier and empty
            // attributes when no document information was set.
            return $"GetDocumentInfoResult: {(ExtensibilityResult)Result}, DocumentId: {DocumentInfo?.Identifier}; Navigation path: {NavigationPath}; ProfileAttributes: {DocumentInfo?.ProfileAttributes}";
        }
    }
}
