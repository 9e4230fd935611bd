/*
 * Check-in command for an API-driven save, built on the event command base. It keeps the API
 * save-result data beside the document echo info.
 */
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    [DataContract]
    public class ApiCheckinDocumentCommand: EventCommandBase
    {
        /// <summary>
        /// Null is passed as the cached document, so only the echo info reaches EventCommandBase.
        /// </summary>
        public ApiCheckinDocumentCommand(DocumentEchoInfo documentEchoInfo, PopulateApiSaveResultData populateApiSaveResultData) : base(documentEchoInfo, null)
        {
            PopulateApiSaveResultData = populateApiSaveResultData;
        }

        public PopulateApiSaveResultData PopulateApiSaveResultData { get; set; }
    }
}
