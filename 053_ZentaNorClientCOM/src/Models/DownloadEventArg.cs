/*
 * Immutable event payload for a download outcome: the constructor fixes the result, file path and
 * document information, and COM clients read them through IDownloadEventArg.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDownloadEventArg))]
    [Guid("159862EF-257A-4754-83F9-3FCB535EDEBB")]
    [ComVisible(true)]
    [ProgId("ZentaNor.DownloadEventArg")]
    public class DownloadEventArg : IDownloadEventArg
    {
        public DownloadEventArg(ExtensibilityResult result, string filePath, DocumentInfo documentInfo)
        {
            // The enum is stored as a plain int so COM clients get a numeric code; ToString casts
            // it back to print the enum name.
            Result = (int)result;
            FilePath = filePath;
            DocumentInfo = documentInfo;
        }

        public int Result { get; private set; }
        public string FilePath { get; private set; }
        public IDocumentInfo DocumentInfo { get; private set; }

        public override string ToString()
        {
            return $"Result: {(ExtensibilityResult)Result}, FilePath: {FilePath}, DocumentInfo : {DocumentInfo}";
        }
    }
}
