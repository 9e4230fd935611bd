using System.Collections.Generic;

namespace ZentaNor.DocumentUploader.Helpers
{
    public interface IPartitionHelper
    {
        /// <summary>
        /// Splits content of the given length into parts of at most <paramref name="partSize"/> bytes.
        /// </summary>
        IList<(long Offset, long Size)> GetPartitions(long length, long partSize);
    }
}
