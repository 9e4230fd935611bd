/*
 * Four states for a part; New, value 0, is the default.
 */
namespace ZentaNor.DocumentUploader.DAL.Models.Enumerations
{
   public enum PartStatus
   {
      New,
      InProgress,
      Failed,
      Successful
   }
}
