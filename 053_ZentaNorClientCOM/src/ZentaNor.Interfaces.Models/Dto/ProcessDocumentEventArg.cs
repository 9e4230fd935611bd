/*
 * Immutable COM event payload describing a processed document. The result is required, while the
 * path, document info and read-only flag default to null, null and false, so a failure can be
 * raised with the result alone.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IProcessDocumentEventArg))]
    [Guid("976A9DB7-FEF1-40B4-9584-A577ED7F4C09")]
    [ProgId("ZentaNor.ProcessDocumentEventArg")]
    public class ProcessDocumentEventArg : IProcessDocumentEventArg
    {
        /// <summary>
        /// The parameter is the concrete DocumentInfo while the property exposes IDocumentInfo, so
        /// COM callers see the passed object only through that interface.
        /// </summary>
        public ProcessDocumentEventArg(ExtensibilityResult result, string filePath = null, DocumentInfo documentInfo = null, bool isReadOnly = false)
        {
            Result = (int)result;
            FilePath = filePath;
            DocumentInfo = documentInfo;
            IsReadOnly = isReadOnly;
        }

        public int Result { get; private set; }

        /// <summary>
        /// File path.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Document info.
        /// </summary>
        public IDocumentInfo DocumentInfo { get; private set; }

        /// <summary>
        /// Opened in read only mode.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        public override string ToString()
        {
            return
                $"{nameof(Result)}: {(ExtensibilityResult)Result}, {nameof(FilePath)}: {FilePath}, {nameof(DocumentInfo)} : {DocumentInfo}, {nameof(IsReadOnly)}: {IsReadOnly}";
        }
    }
}
