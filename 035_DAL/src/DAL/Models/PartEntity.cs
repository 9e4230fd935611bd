/*
 * Plain property holder for one numbered part: its position, size, checksum and status, with no
 * logic or validation of its own.
 */
using System;
using ZentaNor.DocumentUploader.DAL.Models.Enumerations;

namespace ZentaNor.DocumentUploader.DAL.Models
{
   public class PartEntity
   {
      public Guid Id { get; set; }
      public Guid UploadId { get; set; }
      public int PartNumber { get; set; }
      /// <summary>
      /// Long, so offsets and sizes beyond int's range fit.
      /// </summary>
      public long Offset { get; set; }
      public long Size { get; set; }
      public string Checksum { get; set; }
      public string ChecksumAlgorithm { get; set; }
      public PartStatus Status { get; set; }
   }
}
