using System.Runtime.Serialization;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.COM;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    /// <summary>
    /// The following events are used for saving: SaveTargetSelectedEventHandler, SavingEventHandler and SavedEventHandler
    /// Base class for SavingEventCommand, SavedEventCommand
    /// </summary>
    [DataContract]
    public abstract class EventCommandBase: BaseAfterSaveCommand
    {
        /// <summary>
        /// DataContractSerializer does not run constructors, so after deserialization both values
        /// come only from the serialized members.
        /// </summary>
        protected EventCommandBase(DocumentEchoInfo documentEchoInfo, ComDocumentInfo cachedDoc)
        {
            DocumentEchoInfo = documentEchoInfo;
            CachedDocument = cachedDoc;
        }

        /// <summary>
        /// The constructor does not set this; it stays null until assigned.
        /// </summary>
        [DataMember]
        public string FullFileName { get; set; }

        [DataMember]
        public DocumentEchoInfo DocumentEchoInfo { get; set; }

        [DataMember]
        public ComDocumentInfo CachedDocument { get; set; }
    }
}
