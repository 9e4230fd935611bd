/*
 * Stores one profile attribute of a document with its number, name, value and repository;
 * referencing documents store its Guid id, which is generated on insert.
 */
using System;
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class NdProfileAttributeEntity
    {
        [BsonId(true)]
        public Guid Id { get; set; }

        public string DocumentId { get; set; }

        public int AttributeId { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public string RepositoryId { get; set; }

        public bool IsDateTimeValue { get; set; }
    }
}
