/*
 * Event payload that wraps an import result. Result, LocalFileName and ImportRequest are forwarded
 * to the wrapped object on every read rather than copied, so they always reflect its current
 * values.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("83D2EC90-096A-49C7-8567-C5C693BF4627")]
    [ProgId("ZentaNor.DocumentImportedEventArg3")]
    [ComDefaultInterface(typeof(Interfaces.IDocumentImportedEventArg3))]
    public class DocumentImportedEventArg3 : Interfaces.IDocumentImportedEventArg3
    {
        /// <summary>
        /// Public to .NET code but hidden from COM, which sees only the forwarding properties.
        /// </summary>
        [ComVisible(false)]
        public readonly Interfaces.IImportDocumentResult2 ImportResult;

        public DocumentImportedEventArg3(Interfaces.IImportDocumentResult2 result)
        {
            ImportResult = result;
        }

        /// <summary>
        /// These getters dereference ImportResult without a null check and throw
        /// NullReferenceException if it was null, whereas ToString returns null in that case.
        /// </summary>
        public int Result => ImportResult.Result;
        public string LocalFileName => ImportResult.LocalFileName;
        public Interfaces.IImportDocumentRequest2 ImportRequest => ImportResult.ImportRequest;

        override public string ToString()
        {
            return ImportResult?.ToString();
        }
    }
}
