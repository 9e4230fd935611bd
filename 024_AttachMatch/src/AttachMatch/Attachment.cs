/*
 * Defines two shapes of one attachment. Attachment is the COM-visible class behind IAttachment.
 * AttachmentInfo is a DataContract copy with the same two fields, and AttachMatchInfo uses it when
 * serializing match events.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZentaNor.EmailManagement.AttachMatch.Interfaces;

namespace ZentaNor.EmailManagement.AttachMatch
{
    [Serializable]
    [ComVisible(true)]
    [Guid("795C9D5D-3B29-4EBA-A75D-CFC293FE05CF")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IAttachment))]
    public class Attachment : IAttachment
    {
        //Attachment index
        //Ex - Suppose an email has 3 attachments:
        //A.pdf(index = 0), B.pdf (index = 1), C.pdf (index = 2)
        public int AttachmentIndex { get; set; }

        /// <summary>
        /// The size is an int, so values above int.MaxValue cannot be represented.
        /// </summary>
        public int AttachmentSize { get; set; }
    }

    /// <summary>
    /// Not COM-visible; only members marked DataMember are serialized.
    /// </summary>
    [DataContract]
    public class AttachmentInfo
    {
        [DataMember]
        public int AttachmentIndex { get; set; }

        [DataMember]
        public int AttachmentSize { get; set; }
    }
}
