using System.Runtime.Serialization;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    /// <summary>
    /// Used when Office applications are needed to Save some opened document
    /// </summary>
    [DataContract]
    public class SaveDocumentCommand : BaseSaveDocumentCommand
    {
        /// <summary>
        /// Declares its own FullFileName; the inherited handler is not serialized.
        /// </summary>
        [DataMember]
        public string FullFileName { get; set; }
    }
}
