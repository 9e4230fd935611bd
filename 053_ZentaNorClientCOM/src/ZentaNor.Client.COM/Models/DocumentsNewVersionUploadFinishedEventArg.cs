/*
 * Event argument raised when a batch of new-version uploads completes. It holds the overall
 * ExtensibilityResult as an int and the collection of per-document upload results, both set once
 * by the constructor.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("8FC0D6DC-23D7-4899-AD99-69515DB056B5")]
    [ProgId("ZentaNor.DocumentsNewVersionUploadFinishedEventArg")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentsNewVersionUploadFinishedEventArg))]
    [ComVisible(true)]
    [Serializable]
    public class DocumentsNewVersionUploadFinishedEventArg : IDocumentsNewVersionUploadFinishedEventArg
    {
        public DocumentsNewVersionUploadFinishedEventArg(
            ExtensibilityResult result,
            IDocumentsNewVersionUploadResultCollection documentsNewVersionUploadResultCollection)
        {
            Result = (int)result;
            DocumentsNewVersionUploadResultCollection = documentsNewVersionUploadResultCollection;
        }
        
        public int Result
        {
            get; private set;
        }

        public IDocumentsNewVersionUploadResultCollection DocumentsNewVersionUploadResultCollection
        {
            get; private set;
        }

        public override string ToString()
        {
            // Prints only the result collection, under the label "ImportingResult", and leaves out
            // Result. A null collection prints as empty text after the label.
            return $"ImportingResult: {DocumentsNewVersionUploadResultCollection}";
        }
    }
}
