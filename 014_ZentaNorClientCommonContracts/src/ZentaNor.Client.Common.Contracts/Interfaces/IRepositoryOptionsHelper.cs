using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    /// <summary>
    /// Applies one size check through two lookups, by cabinet or by repository. fileSize and
    /// maxSize are byte counts held in long, so sizes beyond int range, such as 3 GB, pass through.
    /// maxSize is nullable and omitted by default.
    /// </summary>
    public interface IRepositoryOptionsHelper
    {
        /// <summary>
        /// Checks if upload is allowed for the file size according to the specified cabinet 
        /// </summary>
        /// <param name="cabinetId">Cabinet identifier</param>
        /// <param name="fileSize">The size (in bytes) of the file</param>
        /// <param name="maxSize">The maximum allowed upload size (in bytes)</param>
        UploadSizeValidationResult CheckUploadAllowedByCabinet(string cabinetId, long fileSize, long? maxSize = null);

        /// <summary>
        /// Checks if upload is allowed for the file size according to the specified repository 
        /// </summary>
        /// <param name="repositoryId">Repository identifier</param>
        /// <param name="fileSize">The size (in bytes) of the file</param>
        /// <param name="maxSize">The maximum allowed upload size (in bytes)</param>
        UploadSizeValidationResult CheckUploadAllowedRepositoryId(string repositoryId, long fileSize, long? maxSize = null);
    }
}
