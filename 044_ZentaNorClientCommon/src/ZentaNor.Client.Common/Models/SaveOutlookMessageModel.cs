/*
 * Save model that adds a document list; the list has no DataMember attribute, so data-contract
 * serialization skips it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Interfaces;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class SaveOutlookMessageModel : SaveModelBase
    {
        public IList<IDocument> Documents { get; set; }
    }
}
