/*
 * The same four states for an upload; New is the default.
 */
namespace ZentaNor.DocumentUploader.DAL.Models.Enumerations
{
   public enum UploadStatus
   {
      New,
      InProgress,
      Failed,
      Successful
   }
}
