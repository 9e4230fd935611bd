/*
 * Stores what is known about a locally cached document file for a user: its identifiers, name,
 * version data, repository and cabinet, checksum with algorithm, and a reference to MIP policy
 * info. The Guid id is generated on insert, so LocalFileName is not the key and is not unique by
 * itself.
 */
using System;
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class LocalCachedDocumentEntity
    {
        [BsonId(true)]
        public Guid Id { get; set; }

        public string LocalFileName { get; set; }

        public string UserId { get; set; }

        public string Identifier { get; set; }

        public string EnvelopId { get; set; }

        public string DocumentName { get; set; }

        public int Version { get; set; }

        public string VersionLabel { get; set; }

        public string VersionExtension { get; set; }

        /// <summary>
        /// This date is kept as text, unlike the tick fields of other entities.
        /// </summary>
        public string ModifiedDate { get; set; }

        public int DlpFlag { get; set; }

        public string CreatedBy { get; set; }

        public bool? IsOfficialVersion { get; set; }

        public string RepositoryId { get; set; }

        public string CabinetId { get; set; }

        public int VersionsCount { get; set; }

        public string LatestVersionString { get; set; }

        public bool ContentServerSupported { get; set; }

        public string Checksum { get; set; }

        public string ChecksumAlgorithm { get; set; }

        /// <summary>
        /// This reference is filled only after Include on this member.
        /// </summary>
        [BsonRef(DatabaseCollectionNames.MipPolicyInfoes)]
        public MipPolicyInfoEntity MipInfoEntity { get; set; }
    }
}
