/*
 * Abstract base for save commands that adds a SaveTargetSelectedHandler delegate. The delegate has
 * no DataMember attribute, so data contract serialization leaves it out.
 */
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    [DataContract]
    public abstract class BaseSaveDocumentCommand: BaseAfterSaveCommand
    {
        public SaveTargetSelectedEventHandler SaveTargetSelectedHandler { get; set; }
    }
}
