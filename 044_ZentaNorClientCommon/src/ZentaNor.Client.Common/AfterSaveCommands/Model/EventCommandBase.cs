/*
 * Abstract base for save-event commands that carries the document's full file name, its echo
 * record and a cached COM document description. The saving and saved event commands fill all three
 * through the protected constructor.
 */
using System.Runtime.Serialization;

using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Common.Models.COM;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public abstract class EventCommandBase : BaseAfterSaveCommand
    {
        protected EventCommandBase() { }

        protected EventCommandBase(string fullFileName, DocumentEchoInfo documentEchoInfo, ComDocumentInfo cachedDoc)
        {
            FullFileName = fullFileName;
            DocumentEchoInfo = documentEchoInfo;
            CachedDocument = cachedDoc;
        }

        [DataMember]
        public string FullFileName { get; set; }

        [DataMember] 
        public DocumentEchoInfo DocumentEchoInfo { get; set; }
        [DataMember]
        public ComDocumentInfo CachedDocument { get; set; }
    }
}
