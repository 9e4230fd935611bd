/*
 * After-save command that carries one serialized FileName.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    [DataContract]
    public class ShowUnofficialCreatedCommand : BaseAfterSaveCommand
    {
        [DataMember]
        public string FileName { get; set; }
    }
}
