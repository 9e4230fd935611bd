/*
 * Holds a document's identity, cabinet, creator, profile attributes, version count and version
 * label in a data contract, and can copy itself through Clone. Name is computed from FileName on
 * every read and is kept out of serialization. The explicit ICloneable.Clone returns the typed
 * Clone, so both calls give the same kind of copy.
 */
using ZentaNor.Client.COM.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class NdDocumentEchoInfo : ICloneable
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Identifier { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string Cabinet { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public ICollection<NdProfileAttribute> ProfileAttributes { get; set; }

        [DataMember]
        public int VersionsCount { get; set; }

        [DataMember]
        public string RepositoryId { get; set; }

        [DataMember]
        public int DLPRules { get; set; }

        [DataMember]
        public bool ContentServerSupported { get; set; }

        [DataMember]
        public int[] LatestVersionLabel { get; set; }

        [IgnoreDataMember]
        public string Name => FileName?.NullCheck(fn => Path.GetFileNameWithoutExtension(fn));

        public NdDocumentEchoInfo Clone()
        {
            // The clone always gets its own list, so ProfileAttributes is never null on a copy.
            // The ?? false turns a null source collection into an empty list, and so does an empty
            // one. The attribute objects in the list are shared, not copied.
            var clonedAttributes = new List<NdProfileAttribute>();

            if (ProfileAttributes?.NullCheck(attrs => attrs.Any(), false) ?? false)
            {
                clonedAttributes.AddRange(ProfileAttributes);
            }

            // LatestVersionLabel is assigned by reference, so the clone and the source share one
            // array, and a change to its elements shows in both.
            return new NdDocumentEchoInfo
            {
                FileName = FileName,
                Id = Id,
                Identifier = Identifier,
                Cabinet = Cabinet,
                CreatedBy = CreatedBy,
                ProfileAttributes = clonedAttributes,
                VersionsCount = VersionsCount,
                RepositoryId = RepositoryId,
                DLPRules = DLPRules,
                ContentServerSupported = ContentServerSupported,
                LatestVersionLabel = LatestVersionLabel,
            };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
