/*
 * Tracks one document open operation. The constructor gives each instance a new GUID string as Id
 * before any result exists. InitializeResult later fills in the outcome, path, document info and
 * read-only flag and sets the inherited ready state, which OpenResultsCollection checks per item.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IOpenResult))]
    [Guid("0C8A536A-9BA2-40ED-886B-5C5CFD7A8B76")]
    [ProgId("ZentaNor.OpenResult")]
    public class OpenResult : BaseOperationResult, IOpenResult
    {
        public OpenResult()
        {
            // Guid.ToString uses the 36-character hyphenated format; Id never changes afterwards,
            // so it identifies the object even before initialization.
            Id = Guid.NewGuid().ToString();
        }

        public string Id { get; private set; }

        /// <summary>
        /// Gets file path.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Gets the document info.
        /// </summary>
        public IDocumentInfo DocumentInfo { get; private set; }

        /// <summary>
        /// Gets the sign if document was opened in read only mode.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// isReadOnly defaults to false when omitted.
        /// </summary>
        public void InitializeResult(ExtensibilityResult result, string filePath, DocumentInfo documentInfo, bool isReadOnly = false)
        {
            this.Result = (int)result;
            this.FilePath = filePath;
            this.DocumentInfo = documentInfo;
            this.IsReadOnly = isReadOnly;

            // Set last, after all four values.
            SetResultReadyState();
        }

        public override string ToString()
        {
            return
                $"{nameof(Id)}: {Id}, {nameof(ResultReady)}: {ResultReady}, {nameof(Result)}: {(ExtensibilityResult)Result}, {nameof(FilePath)}: {FilePath}, {nameof(DocumentInfo)} : {DocumentInfo}, {nameof(IsReadOnly)}: {IsReadOnly}";
        }
    }
}
