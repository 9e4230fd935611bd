/*
 * Records the outcome of a save for COM callers. The object starts empty, and InitializeResult
 * fills in the result, the original and saved file names and the document info, then sets the
 * inherited ready state.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ISaveResult))]
    [Guid("8C70A146-A4A5-41FE-9035-5CB0718FB2CC")]
    [ProgId("ZentaNor.SaveResult")]
    public class SaveResult : BaseOperationResult, ISaveResult
    {
        /// <summary>
        /// Original file name.
        /// </summary>
        public string OriginalFileName { get; private set; }

        /// <summary>
        /// Saved file name.
        /// </summary>
        public string SavedFileName { get; private set; }

        /// <summary>
        /// Gets the document info.
        /// </summary>
        public IDocumentInfo DocumentInfo { get; private set; }

        /// <summary>
        /// Takes the concrete DocumentInfo but stores it as IDocumentInfo; the enum result is
        /// stored as int and cast back to its name by ToString.
        /// </summary>
        public void InitializeResult(
            ExtensibilityResult result,
            string originalFileName,
            string savedFileName,
            DocumentInfo documentInfo
            )
        {
            Result = (int)result;
            OriginalFileName = originalFileName;
            SavedFileName = savedFileName;
            DocumentInfo = documentInfo;

            // Called after every property is assigned, so it is the final step.
            SetResultReadyState();
        }

        public override string ToString()
        {
            return
                $"{nameof(ResultReady)}: {ResultReady}, {nameof(Result)}: {(ExtensibilityResult)Result}, {nameof(OriginalFileName)}: {OriginalFileName}, {nameof(OriginalFileName)}: {SavedFileName}, {nameof(DocumentInfo)} : {DocumentInfo}";
        }
    }
}
