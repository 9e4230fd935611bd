/*
 * A mutable request naming the document to fetch (Id, optional Version, attachment) and how to
 * handle it locally: mode, printing, recent-list entry and file naming. Members marked
 * IgnoreDataMember are left out by serializers that honour that attribute, so callbacks and naming
 * options do not travel with a serialized request.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    using System;
    using System.Runtime.Serialization;

    using JetBrains.Annotations;

    using Models;

    public class ObtainDocumentWorkerRequest
    {
        public string Id { get; set; }
        public int? Version { get; set; }

        public ObtainDocumentMode Mode { get; set; }
        public string Description { get; set; }
        public bool IsPrintRequest { get; set; }
        public string ApplicationFileName { get; set; }
        public bool? AddToRecent { get; set; }
        public int PrintCopiesCount { get; set; }
        public StorageItemAttacmentInfo AttachmentInfo { get; set; }

        /// <summary>
        /// Two requests count as the same document when Id, Version and attachment id all match. A
        /// null AttachmentInfo on both sides compares equal, and mode, print and naming options are
        /// not compared.
        /// </summary>
        public bool AreEqual(ObtainDocumentWorkerRequest other)
        {
            return other != null &&
                   (Id == other.Id) &&
                   (Version == other.Version) &&
                   (AttachmentInfo?.AttachmentId == other.AttachmentInfo?.AttachmentId);
        }

        [IgnoreDataMember]
        public ObtainDocumentApiCallBacksData ApiCallBacksData { get; set; }

        [IgnoreDataMember]
        public string DocumentName { get; set; }

        [IgnoreDataMember]
        public bool AddVersionNumberToFileName { get; set; }

        [IgnoreDataMember]
        public bool CreateVersionForAttachment { get; set; }

        [IgnoreDataMember]
        public string AttachmentFolder { get; set; }

        /// <summary>
        /// True only when API callback data was supplied.
        /// </summary>
        [IgnoreDataMember]
        public bool IsApiRequest => ApiCallBacksData != null;
    }
}
