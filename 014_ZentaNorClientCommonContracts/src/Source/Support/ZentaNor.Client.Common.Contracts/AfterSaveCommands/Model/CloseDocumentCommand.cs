/*
 * After-save command that names its target file by FullFileName, which is serialized as a data
 * member.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    [DataContract]
    public class CloseDocumentCommand: BaseAfterSaveCommand
    {
        [DataMember]
        public string FullFileName { get; set; }
    }
}
