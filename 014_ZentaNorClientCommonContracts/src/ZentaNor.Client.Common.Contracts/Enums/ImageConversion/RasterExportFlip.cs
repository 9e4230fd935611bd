/*
 * Flag set with values 0, 1 and 2; setting both flips gives 3.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Enums.ImageConversion
{
    [Flags]
    public enum RasterExportFlip
    {
        RasterNoFlip,
        RasterFlipHorizontal,
        RasterFlipVertical
    }
}
