/*
 * Extends the base obtain result with the document info and the user who has it checked out, both
 * serialized as data members.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models.ObtainDocument
{
    [DataContract]
    public class ObtainDocumentResult : BaseObtainDocumentResult
    {
        [DataMember]
        public UserInfo CheckedoutUserInfo { get; set; }

        [DataMember]
        public DocumentInfo Document { get; set; }
    }
}
