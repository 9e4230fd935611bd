/*
 * Pairs a COM-visible Document, the class behind IDocument, with a DataContract DocumentInfo
 * carrying the same two strings for event serialization. Both strings start null.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZentaNor.EmailManagement.AttachMatch.Interfaces;

namespace ZentaNor.EmailManagement.AttachMatch
{
    [Serializable]
    [ComVisible(true)]
    [Guid("19330FBE-D1A0-486E-B5A4-1B0A8AF0477E")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocument))]
    public class Document : IDocument
    {
        public string DocumentId { get; set; }

        public string LocationId { get; set; }
    }

    /// <summary>
    /// AttachMatchInfo.Documents holds this type rather than Document.
    /// </summary>
    [DataContract]
    public class DocumentInfo
    {
        [DataMember]
        public string DocumentId { get; set; }

        [DataMember]
        public string LocationId { get; set; }
    }
}
