/*
 * Event command that adds no members. It forwards echo info and cached document to
 * EventCommandBase, so only its type tells it apart from the other event commands.
 */
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.COM;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    [DataContract]
    public class SavingEventCommand : EventCommandBase
    {
        public SavingEventCommand(DocumentEchoInfo documentEchoInfo, ComDocumentInfo cachedDoc)
            : base(documentEchoInfo, cachedDoc)
        {
        }
    }
}
