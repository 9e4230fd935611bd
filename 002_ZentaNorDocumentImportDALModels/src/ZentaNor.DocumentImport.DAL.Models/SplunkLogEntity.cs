/*
 * Stores one serialized log string with its user.
 */
using System;
using LiteDB;

namespace ZentaNor.DocumentImport.DAL.Models
{
    public class SplunkLogEntity
    {
        /// <summary>
        /// LiteDB generates the Guid on insert when Id is empty.
        /// </summary>
        [BsonId(true)]
        public Guid Id { get; set; }

        public string SerializedLog { get; set; }

        public string UserId { get; set; }
    }
}
