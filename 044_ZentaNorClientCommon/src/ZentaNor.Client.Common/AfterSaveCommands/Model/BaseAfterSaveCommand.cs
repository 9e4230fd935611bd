/*
 * Serializable base for after-save commands, where OnSuccess and OnFail link each command to the
 * next one, forming a branching chain.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public abstract class BaseAfterSaveCommand
    {
        [DataMember]
        public BaseAfterSaveCommand OnSuccess { get; set; }

        [DataMember]
        public BaseAfterSaveCommand OnFail { get; set; }
    }
}
