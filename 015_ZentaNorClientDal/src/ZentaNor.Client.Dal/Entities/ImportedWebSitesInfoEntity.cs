/*
 * Stores the text of imported web sites together with its import date, under a string id.
 */
using System;
using LiteDB;

namespace ZentaNor.Client.Dal.Entities
{
    public class ImportedWebSitesInfoEntity
    {
        [BsonId]
        public string Id { get; set; }

        public string ImportedWebSites { get; set; }

        public DateTime ImportDate { get; set; }
    }
}
