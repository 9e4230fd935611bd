/*
 * Event payload with a file path and document information as public fields, which AutoDual exposes
 * to COM through a generated class interface.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("32F615E9-0245-4511-B7F5-D6998C532722")]
    [ComVisible(true)]
    [ProgId("ZentaNor.DocumentReadyEventArg")]
    public class DocumentReadyEventArg
    {
        public string FilePath;
        public NdDocumentInfo DocumentInfo;
    }
}
