/*
 * Saving-event command that adds nothing to its base and passes the file name, echo record and
 * cached document straight through.
 */
using System.Runtime.Serialization;

using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Common.Models.COM;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public class SavingEventCommand : EventCommandBase
    {
        public SavingEventCommand()
        {
        }

        public SavingEventCommand(string fullFileName, DocumentEchoInfo documentEchoInfo, ComDocumentInfo cachedDoc) : base(fullFileName, documentEchoInfo, cachedDoc)
        {
        }
    }
}
