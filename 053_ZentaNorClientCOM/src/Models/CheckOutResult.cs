/*
 * Check-out outcome for COM callers. InitializeResult records the result, the file path, the
 * document info and the read-only flag, and then sets ResultReady.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("867D3CCD-AF9E-4F13-9FEF-02A94A33C1C7")]
    [ProgId("ZentaNor.CheckOutResult")]
    [ComDefaultInterface(typeof(Interfaces.ICheckOutResult))]
    public class CheckOutResult : BaseOperationResult, Interfaces.ICheckOutResult
    {
        public string FilePath { get; private set; }

        public Interfaces.IDocumentInfo DocumentInfo { get; private set; }
        public bool IsReadOnly { get; private set;}

        /// <summary>
        /// isReadOnly defaults to false, so a caller that omits it leaves IsReadOnly false. All
        /// values are stored before SetResultReadyState runs.
        /// </summary>
        public void InitializeResult(ExtensibilityResult result, string filePath, Interfaces.IDocumentInfo documentInfo, bool isReadOnly = false)
        {
            Result = (int) result;
            FilePath = filePath;
            DocumentInfo = documentInfo;
            IsReadOnly = isReadOnly;
            SetResultReadyState();
        }

        public override string ToString()
        {
            // ResultReady is not printed, Result shows as a raw integer, and DocumentInfo prints
            // through its own ToString.
            return
                $"Result: {Result}, " +
                $"FilePath: {FilePath}, " +
                $"DocumentInfo : {DocumentInfo}, " +
                $"IsReadOnly: {IsReadOnly}";
        }
    }
}
