/*
 * Two raster data layouts: RasterInterlace is 0 and the default, and RasterNonInterlace is 1.
 */
namespace ZentaNor.Client.Common.Contracts.Enums.ImageConversion
{
    public enum RasterExportDataFormat
    {
        RasterInterlace,
        RasterNonInterlace
    }
}
