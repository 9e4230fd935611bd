/*
 * Event command that forwards echo info and cached document to EventCommandBase. It adds API
 * save-result data, which has no DataMember attribute and so isn't serialized.
 */
using System.Runtime.Serialization;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.COM;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    [DataContract]
    public class SavedEventCommand : EventCommandBase
    {
        public SavedEventCommand(DocumentEchoInfo documentEchoInfo, ComDocumentInfo cachedDoc)
            : base(documentEchoInfo, cachedDoc) {}

        public PopulateApiSaveResultData PopulateApiSaveResultData { get; set; }
    }
}
