/*
 * Event payload sent per email, recording the matches found and the action taken on them. Its
 * fields parallel IAttachMatchData, but the flags carry different names and Matches uses
 * serializable AttachMatchInfo in place of IAttachMatch.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.EmailManagement.AttachMatch.SplunkModels
{
    [DataContract]
    public class AttachMatchEventContent
    {
        [DataMember]        
        public string EmailId { get; set; }

        [DataMember]        
        public bool HasValidMatches { get; set; }

        [DataMember]        
        public bool HasInvalidMatches { get; set; }

        /// <summary>
        /// Stored as the enum, so it serializes as the member, not a bare integer.
        /// </summary>
        [DataMember]        
        public AttachMatchUserAction Action { get; set; }

        [DataMember]        
        public int AttachmentsCount { get; set; }

        [DataMember]        
        public string RestApiSearchId { get; set; }

        [DataMember]        
        public List<AttachMatchInfo> Matches { get; set; }
    }
}
