/*
 * Cuts a content length into consecutive (offset, size) ranges of at most partSize bytes, starting
 * at offset 0; length 10 with part size 4 gives (0,4), (4,4), (8,2).
 */
using System;
using System.Collections.Generic;

namespace ZentaNor.DocumentUploader.Helpers
{
    public class PartitionHelper : IPartitionHelper
    {
        public IList<(long Offset, long Size)> GetPartitions(long length, long partSize)
        {
            if (partSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(partSize), partSize, "The part size must be positive.");
            }

            var partitions = new List<(long Offset, long Size)>();
            long offset = 0;
            // Running the body before the test means length 0 still yields one part, (0,0).
            do
            {
                var size = Math.Min(partSize, length - offset);
                partitions.Add((offset, size));
                offset += size;
            }
            while (offset < length);

            return partitions;
        }
    }
}
