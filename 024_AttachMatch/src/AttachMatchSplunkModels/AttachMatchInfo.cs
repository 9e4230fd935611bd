/*
 * Serializable form of one match. Source is typed as MatchSource rather than int. IsChecked is
 * nullable, so a match can record no checked state, unlike the COM interface's plain bool.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZentaNor.EmailManagement.AttachMatch.Enums;

namespace ZentaNor.EmailManagement.AttachMatch.SplunkModels
{
    [DataContract]
    public class AttachMatchInfo
    {
        [DataMember]
        public List<AttachmentInfo> Attachments { get; set; }

        [DataMember]
        public List<DocumentInfo> Documents { get; set; }        
        
        [DataMember]        
        public MatchSource Source { get; set; }

        [DataMember]        
        public bool IsValid { get; set; }

        [DataMember]
        public bool? IsChecked { get; set; }
    }
}
