/*
 * Lists seven raster export compression schemes, numbered from 0, so the default value is
 * RasterNone.
 */
namespace ZentaNor.Client.Common.Contracts.Enums.ImageConversion
{
    public enum RasterExportDataCompression
    {
        RasterNone,
        RasterRLE,
        RasterGroup3,
        RasterPackbits,
        RasterGroup4,
        RasterLZW,
        RasterModifiedHuffman
    }
}
