/*
 * Saved-event command that reuses the file name, echo record and cached document from its base.
 */
using System.Runtime.Serialization;

using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Common.Models.COM;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public class SavedEventCommand : EventCommandBase
    {
        public SavedEventCommand()
        {
        }

        public SavedEventCommand(string fullFileName, DocumentEchoInfo documentEchoInfo, ComDocumentInfo cachedDoc) : base(fullFileName, documentEchoInfo, cachedDoc)
        {
        }

        /// <summary>
        /// This is not marked DataMember, so this result data is not serialized with the command.
        /// </summary>
        public PopulateApiSaveResultData PopulateApiSaveResultData { get; set; }
    }
}
