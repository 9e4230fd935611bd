/*
 * Lists eleven raster export color formats, numbered implicitly from 0 (RasterBiLevel) to 10
 * (Raster16Bit).
 */
namespace ZentaNor.Client.Common.Contracts.Enums.ImageConversion
{
    public enum RasterExportColorFormat
    {
        RasterBiLevel,
        Raster16Color,
        Raster256Color,
        Raster24Bit,
        RasterRGB,
        RasterYCC,
        RasterGrayScale,
        RasterCMYK,
        Raster16ColorGrayScale,
        Raster256ColorGrayScale,
        Raster16Bit
    }
}
