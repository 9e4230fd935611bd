/*
 * Plain record of one document removal: its UTC time, envelope and document identifiers, local
 * path, removal method and an optional exception.
 */
using System;

namespace ZentaNor.DocumentImport.Models
{
    internal class DocumentRemovalResult
    {
        public DateTime DateUtc { get; set; }
        public string EnvelopeId { get; set; }
        public string DocumentId { get; set; }
        public string LocalPath { get; set; }
        public string NdName { get; set; }
        public string RemoveActionMethod { get; set; }
        public Exception Exception { get; set; }
    }
}
