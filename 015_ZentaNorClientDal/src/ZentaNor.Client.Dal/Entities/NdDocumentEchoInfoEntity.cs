/*
 * Stores server-side details of an echoed document, keyed by document id and referenced from
 * DocumentEchoInfoEntity.
 */
using System.Collections.Generic;
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class NdDocumentEchoInfoEntity
    {
        [BsonId]
        public string DocumentId { get; set; }

        public string Identifier { get; set; }

        public string FileName { get; set; }

        public string Cabinet { get; set; }

        public string RepositoryId { get; set; }

        public int VersionCount { get; set; }

        public int DLPRules { get; set; }

        public bool ContentServerSupported { get; set; }

        public int[] LatestVersionLabel { get; set; }

        /// <summary>
        /// This is stored as a list of references into NdProfileAttributes. The attribute documents
        /// must be written to that collection themselves, and reads fill them only after Include.
        /// </summary>
        [BsonRef(DatabaseCollectionNames.NdProfileAttributes)]
        public List<NdProfileAttributeEntity> ProfileAttributes { get; set; }
    }
}
