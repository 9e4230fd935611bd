/*
 * Plain property holder for one upload: source and content ids, checksum settings, user, target
 * document and version, status and part count, with no logic or validation.
 */
using System;
using ZentaNor.DocumentUploader.DAL.Models.Enumerations;

namespace ZentaNor.DocumentUploader.DAL.Models
{
   public class UploadEntity
   {
      public Guid Id { get; set; }
      public string ContentSourceId { get; set; }
      public string ContentId { get; set; }
      public string ChecksumAlgorithm { get; set; }
      public string ChecksumOutputStringFormat { get; set; }
      public string Checksum { get; set; }
      public string UserId { get; set; }
      public string DocumentId { get; set; }
      /// <summary>
      /// Nullable, so an upload may carry no version number.
      /// </summary>
      public int? VersionNumber { get; set; }
      public bool CreateNewVersion { get; set; }
      public UploadStatus Status { get; set; }
      public int PartsCount { get; set; }
      public string CleanupKey { get; set; }
   }
}
