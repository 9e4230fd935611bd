/*
 * File metadata for an entry: UTC creation and write times, an optional length, and a content hash
 * with its algorithm name.
 */
using System;

namespace ZentaNor.DocumentImport.DAL.Models
{
    public class FileProperties
    {
        public DateTime CreationTimeUtc { get; set; }

        public DateTime LastWriteTimeUtc { get; set; }

        public long? Length { get; set; }

        public string ContentHash { get; set; }

        public string ContentHashAlgorithm { get; set; }
    }
}
