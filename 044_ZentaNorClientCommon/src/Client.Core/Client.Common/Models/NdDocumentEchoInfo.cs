/*
 * Serializable core data of a locally echoed document: identifiers, file name, cabinet, creator
 * and profile attributes. Name is derived from FileName by dropping the extension, so
 * "report.docx" gives "report", and it is not serialized. Clone builds a copy with a fresh
 * attribute list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Common.Models
{
    /// <summary>
    /// Represent's Neutrino/ONS document basic properties
    /// </summary>
    [DataContract]
    public class NdDocumentEchoInfo : ICloneable
    {
        public NdDocumentEchoInfo Clone()
        {
            var profAttrCollection = new List<NdProfileAttribute>();

            // The clone always gets its own non-null list. A null or empty source gives an empty
            // list; otherwise the same attribute objects are added, so the list is new but its
            // items are shared.
            if (ProfileAttributes.NullCheck(attrs => attrs.Any(), false))
            {
                profAttrCollection.AddRange(ProfileAttributes);
            }

            return new NdDocumentEchoInfo
            {
                FileName = FileName,
                Id = Id,
                Identifier = Identifier,
                Cabinet = Cabinet,
                CreatedBy = CreatedBy,
                ProfileAttributes = profAttrCollection
            };
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Document identifier
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Identifier { get; set; }

        /// <summary>
        /// File name
        /// </summary>
        [DataMember]
        public string FileName { get; set; }

        /// <summary>
        /// Document name without extension
        /// </summary>
        [IgnoreDataMember]
        public string Name => FileName.NullCheck(fn => Path.GetFileNameWithoutExtension(fn));

        /// <summary>
        /// Cabinet identifier
        /// </summary>
        [DataMember]
        public string Cabinet { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// DocumentEchoInfo fills this with a List or null, and Clone turns null into an empty
        /// List, so callers must handle both null and empty.
        /// </summary>
        [DataMember]
        public ICollection<NdProfileAttribute> ProfileAttributes { get; set; }
    }
}
